/*
 * Bindable row linking a Mef record to an activity entry, with start and end times and dates.
 * IdMef and DescricaoMef read through the attached Mef when it carries them and fall back to
 * stored values otherwise, so rows mapped without a loaded Mef still resolve. IgnoreMap members
 * stay out of AutoMapper mappings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoMefViewModel : INotifyPropertyChanged
    {
        private int _idMef;
        private string _descricaoMef;
        private bool _isSelected;

        /// <summary>
        /// Mef starts as an empty object, so IdMef returns _idMef until Mef.Id is nonzero. Example:
        /// with Mef.Id 0 and IdMef set to 4, IdMef reads 4.
        /// </summary>
        public AtividadeLancamentoMefViewModel() {
            Id = System.Guid.NewGuid().ToString();
            Mef = new Mef();
        }

        public string IdAtividadeLancamento { get; set; }
        public int IdMef {
            get { return Mef != null && Mef.Id != 0 ? Mef.Id : _idMef; }
            set {
                _idMef = value;
                OnPropertyChanged();
            }
        }
        public TimeSpan HoraInicial { get; set; }
        public TimeSpan HoraFinal { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public DateTime DataAlteracao { get; set; }
        public string Id { get; set; }
        public string DescricaoMef {
            // The stored description is used only when Mef or its Descricao is null. The setter
            // raises no notification.
            get { return Mef?.Descricao ?? _descricaoMef; }
            set { _descricaoMef = value; }
        }

        [IgnoreMap]
        public Mef Mef { get; set; }

        [IgnoreMap]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public bool AtividadeDefault { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
