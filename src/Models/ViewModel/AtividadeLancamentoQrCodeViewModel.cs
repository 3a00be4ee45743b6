/*
 * Plain record tying one QR code string to an activity entry through IdAtividadeLancamento. The
 * constructor gives each instance a fresh GUID string as Id, and the auto-properties raise no
 * change notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Annotations;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoQrCodeViewModel : INotifyPropertyChanged
    {
        public string QrCode { get; set; }


        public string IdAtividadeLancamento { get; set; }

        public string Id { get; set; }

        public AtividadeLancamentoQrCodeViewModel() {
            Id = Guid.NewGuid().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
