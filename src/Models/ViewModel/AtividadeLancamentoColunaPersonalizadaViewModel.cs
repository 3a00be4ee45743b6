/*
 * Plain holder for one custom column value of an activity entry, linked through
 * IdAtividadeLancamento. Its auto-properties raise no change notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Annotations;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoColunaPersonalizadaViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each new instance gets its own GUID text as Id. Code loading a stored row must assign Id
        /// afterwards to keep the persisted key.
        /// </summary>
        public AtividadeLancamentoColunaPersonalizadaViewModel() {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public int IdColuna { get; set; }

        public string IdAtividadeLancamento { get; set; }

        public string Valor { get; set; }

        public string NomeColuna { get; set; }

        public string AliasColuna { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
