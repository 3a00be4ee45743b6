/*
 * Bindable record of where an activity entry took place: location, sub-location, specific
 * location, stage and production cycle, each with an Id and a display name. Every name getter
 * falls back to an AppResources text while its field is null, so an unset choice shows that text
 * instead of nothing. Setters raise PropertyChanged directly with nameof, as the class has no
 * OnPropertyChanged helper.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Resources;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoLocalizacaoViewModel : INotifyPropertyChanged
    {
        private string _localizacao;

        private string _localizacaoSub;

        private string _localizacaoEspecifica;

        //Estágio
        private string _estagio;
        
        //Ciclo Produtivo
        private string _cicloProdutivo;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IdLocalizacao is text, while the finer levels are nullable ints. None of these Id
        /// properties raise notifications.
        /// </summary>
        public string IdAtividadeLancamento { get; set; }
        public string IdLocalizacao { get; set; }
        public int? IdLocalizacaoSub { get; set; }
        public int? IdLocalizacaoEspecifica { get; set; }
        public int? IdEstagio { get; set; }
        public int? IdCicloProdutivo { get; set; }
        public System.DateTime DataInicial { get; set; }
        public System.DateTime DataFinal { get; set; }
        public System.DateTime DataAlteracao { get; set; }

        public string Id { get; set; }

        public string Localizacao {
            // Only null triggers the fallback; an empty string is returned as is. Setting null
            // brings the resource text back.
            get { return _localizacao ?? AppResources.SelecioneLocalizacao; }
            set {
                _localizacao = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Localizacao)));
            }
        }

        public string LocalizacaoSub {
            get { return _localizacaoSub ?? AppResources.SelecioneLocalizacaoSub; }
            set {
                _localizacaoSub = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LocalizacaoSub)));
            }
        }

        public string LocalizacaoEspecifica {
            get { return _localizacaoEspecifica ?? AppResources.SelecioneLocalizacaoEspecificas; }
            set {
                _localizacaoEspecifica = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LocalizacaoEspecifica)));
            }
        }

        public string Estagio {
            get { return _estagio ?? AppResources.SelecioneEstagio; }
            set {
                _estagio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Estagio)));
            }
        }

        public string CicloProdutivo {
            get { return _cicloProdutivo ?? AppResources.SelecioneCicloProdutivo; }
            set {
                _cicloProdutivo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CicloProdutivo)));
            }
        }

        /// <summary>
        /// Id gets a fresh GUID string per instance. Loaders that keep a stored key must overwrite
        /// it.
        /// </summary>
        public AtividadeLancamentoLocalizacaoViewModel() {
            Id = System.Guid.NewGuid().ToString();
        }
    }
}
