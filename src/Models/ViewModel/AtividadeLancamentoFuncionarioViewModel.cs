/*
 * Bindable row pairing a worker with an activity entry and the units entered for that worker. Id
 * and name come from the attached Funcionario when it carries them and fall back to stored values
 * otherwise, so mapped rows resolve without a loaded worker. Units are typed as text through
 * UnidadesView, parsed into Unidades, and a positive amount marks the row selected. IgnoreMap
 * members stay out of AutoMapper mappings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Utilities;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoFuncionarioViewModel : INotifyPropertyChanged
    {
        private int _idFuncionario;
        private string _unidadesView;
        private decimal _unidades;
        private bool _isSelected;
        private string _nomeFuncionario;

        /// <summary>
        /// Funcionario starts as an empty object, so IdFuncionario falls back to _idFuncionario
        /// until that object's Id is nonzero.
        /// </summary>
        public AtividadeLancamentoFuncionarioViewModel() {
            Id = System.Guid.NewGuid().ToString();
            Funcionario = new Funcionario();
        }

        [IgnoreMap]
        public Funcionario Funcionario { get; set; }

        public string IdAtividadeLancamento { get; set; }
        public int IdFuncionario {
            // Example: with Funcionario.Id 0 and 15 assigned, this returns 15. With Funcionario.Id
            // 7 it returns 7, whatever was assigned.
            get { return Funcionario != null && Funcionario.Id != 0 ? Funcionario.Id : _idFuncionario; }
            set {
                _idFuncionario = value;
                OnPropertyChanged();
            }
        }

        public string NomeFuncionario {
            // The stored name is used only when Funcionario or its Nome is null. The setter raises
            // no notification.
            get { return Funcionario?.Nome ?? _nomeFuncionario; }
            set { _nomeFuncionario = value; }
        }

        public System.TimeSpan HoraInicial { get; set; }
        public System.TimeSpan HoraFinal { get; set; }
        public System.DateTime DataInicial { get; set; }
        public System.DateTime DataFinal { get; set; }
        public System.DateTime DataAlteracao { get; set; }

        [IgnoreMap]
        public string UnidadesView {
            get {
                // Typed text wins. Otherwise a nonzero Unidades is formatted, and zero shows as
                // empty, so a fresh row displays a blank field.
                if (!string.IsNullOrEmpty(_unidadesView))
                    return _unidadesView;
                else if (_unidades != 0)
                    return String.FormatNumber(_unidades);

                return string.Empty;
            }
            set {
                // Text accepted by either String check is kept exactly as typed and not parsed.
                // Unidades keeps its old value and no notification is raised.
                if (String.CheckLastCharIsDot(value) || String.CheckLastCharIsZero(value)) {
                    _unidadesView = value;
                    return;
                }

                // A failed parse leaves quantidade at 0, so unreadable text sets Unidades to 0.
                // decimal.TryParse here follows the current culture.
                decimal.TryParse(value, out var quantidade);

                Unidades = quantidade;
                _unidadesView = String.FormatNumber(quantidade);
                OnPropertyChanged();
            }
        }

        public decimal Unidades {
            get { return _unidades; }
            set {
                _unidades = value;
                // Only a positive amount selects the row. Zero or a negative amount never clears
                // IsSelected.
                if (value > 0) IsSelected = true;
                OnPropertyChanged();
            }
        }

        public string Id { get; set; }

        /// <summary>
        /// Value the worker reports, read to suggest the harvested quantity.
        /// </summary>
        [IgnoreMap]
        public decimal ValorInformado { get; set; }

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
