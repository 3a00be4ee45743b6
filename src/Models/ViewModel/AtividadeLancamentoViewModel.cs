/*
 * Bindable setters store their value and raise PropertyChanged under their own name, but the plain
 * auto-properties (ids, Empresa, the flags, IdPlanejamento) raise nothing, so a bound control only
 * hears about changes to the bindable ones. Atividade and IdAtividade are linked: the id is read
 * through the attached activity, and setting Atividade also announces IdAtividade. The list
 * setters never notify, while the location setter does. The constructor goes through every setter
 * once, so defaults and empty collections exist before any mapping or binding touches the object.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Models.ViewModel
{
    /// <summary>
    /// The activity entry being filled in on the entry form, which binds to it. It maps to and from
    /// AtividadeLancamentoDTO by member name; the members marked IgnoreMap exist only on the form.
    /// Every collection is created here and a null assigned to one is replaced by an empty list, so
    /// the form can add to and subscribe to them at once, also after mapping or reading a draft.
    /// </summary>
    public class AtividadeLancamentoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The id set directly on the entry. IdAtividade returns it only while no activity with a
        /// non-zero Id is attached.
        /// </summary>
        private int _idAtividade;
        private Atividade _atividade;
        private DateTime _dataInicial;
        private TimeSpan _horaInicial;
        private TimeSpan _horaFinal;
        private string _alvo;
        private string _avaliacao;
        private string _descarteMotivo;
        private string _novaEmpresaDescricao;
        private string _observacao;
        private AtividadeLancamentoLocalizacaoViewModel _atividadeLancamentoLocalizacao;
        private ExtendedList<AtividadeLancamentoFuncionarioViewModel> _atividadeLancamentoFuncionarios;
        private ExtendedList<AtividadeLancamentoMefViewModel> _atividadeLancamentoMefs;
        private ExtendedList<AtividadeLancamentoLoteViewModel> _atividadeLancamentoLotes;
        private ExtendedList<AtividadeLancamentoProdutoViewModel> _atividadeLancamentoProdutos;
        /// <summary>
        /// The constructor gives it its own list, apart from _atividadeLancamentoProdutos, so the
        /// two start out as different objects.
        /// </summary>
        private ExtendedList<AtividadeLancamentoProdutoViewModel> _atividadeLancamentoProdutosOriginal;
        private ExtendedList<AtividadeLancamentoColunaPersonalizadaViewModel> _atividadeLancamentoColunasPersonalizadas;
        private ExtendedList<AtividadeLancamentoQrCodeViewModel> _atividadeLancamentoQrCodes;
        private ExtendedList<Localizacao> _localizacoes;
        private ExtendedList<LocalizacaoSub> _localizacoessub;
        private ExtendedList<LocalizacaoEspecifica> _localizacoesespecifica;
        private ExtendedList<Requisicao> _requisicoes;
        private string _displayTextFuncionario;
        private string _displayTextMef;
        private string _displayTextLocalizacao;
        private string _displayTextLocalizacaoSub;
        private string _displayTextLocalizacaoEspecifica;
        private string _displayTextLote;
        private string _displayTextProduto;
        private string _displayTextRequisicao;

        /// <summary>
        /// Setters are used instead of fields so that the null-to-empty rules and notifications
        /// run. No handler can be attached yet, so PropertyChanged?.Invoke does nothing here.
        /// </summary>
        public AtividadeLancamentoViewModel() {
            // A new entry starts today at the current time (to the minute).
            var agora = DateTime.Now;
            // Both values come from the single agora reading. Reading the clock twice could land
            // on either side of midnight and pair one day's date with the next day's time.
            DataInicial = agora.Date;
            // A clock reading of 14:37:52.8 gives HoraInicial 14:37:00, dropping the seconds and
            // the fraction. DataInicial keeps the day with a zero time.
            HoraInicial = new TimeSpan(agora.Hour, agora.Minute, 0);

            // HoraFinal is not set, so it starts at TimeSpan.Zero (00:00). The location object and
            // every list below start empty rather than null.
            AtividadeLancamentoLocalizacao = new AtividadeLancamentoLocalizacaoViewModel();
            AtividadeLancamentoFuncionarios = new ExtendedList<AtividadeLancamentoFuncionarioViewModel>();
            AtividadeLancamentoMefs = new ExtendedList<AtividadeLancamentoMefViewModel>();
            AtividadeLancamentoLotes = new ExtendedList<AtividadeLancamentoLoteViewModel>();
            AtividadeLancamentoProdutos = new ExtendedList<AtividadeLancamentoProdutoViewModel>();
            AtividadeLancamentoProdutosOriginal = new ExtendedList<AtividadeLancamentoProdutoViewModel>();
            AtividadeLancamentoColunasPersonalizadas = new ExtendedList<AtividadeLancamentoColunaPersonalizadaViewModel>();
            AtividadeLancamentoQrCodes = new ExtendedList<AtividadeLancamentoQrCodeViewModel>();
            Localizacoes = new ExtendedList<Localizacao>();
            Localizacoessub = new ExtendedList<LocalizacaoSub>();
            Localizacoesespecifica = new ExtendedList<LocalizacaoEspecifica>();
            Requisicoes = new ExtendedList<Requisicao>();
        }

        /// <summary>
        /// It is not assigned here, so a new entry has a null Id until something sets it.
        /// </summary>
        public string Id { get; set; }

        public int IdAtividade {
            // A non-zero Atividade.Id wins, so choosing an activity also sets its id; the stored
            // value is used while no such activity is attached.
            get { return Atividade != null && Atividade.Id != 0 ? Atividade.Id : _idAtividade; }
            // Suppose Atividade.Id is 12 and 5 is stored here: the getter returns 12. If Atividade
            // is null or its Id is 0, it returns 5. Setting this while such an activity is
            // attached changes the stored value but not what is read.
            set {
                _idAtividade = value;
                OnPropertyChanged();
            }
        }

        public Atividade Atividade {
            get { return _atividade; }
            set {
                _atividade = value;
                OnPropertyChanged();
                // The IdAtividade getter depends on this activity, so its notification is raised
                // as well. Otherwise a control bound to the id would keep showing the old number.
                OnPropertyChanged(nameof(IdAtividade));
            }
        }

        /// <summary>
        /// Plain property with no change notification.
        /// </summary>
        public int Empresa { get; set; }

        public DateTime DataInicial {
            get { return _dataInicial; }
            set {
                _dataInicial = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The constructor sets this with zero seconds, but a value that comes from mapping keeps
        /// whatever seconds it carries.
        /// </summary>
        public TimeSpan HoraInicial {
            get { return _horaInicial; }
            set {
                _horaInicial = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan HoraFinal {
            get { return _horaFinal; }
            set {
                _horaFinal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IdAlvo has no notification, while the Alvo text does. Setting one does not change the
        /// other, so code that picks a target sets both.
        /// </summary>
        public int? IdAlvo { get; set; }

        public string Alvo {
            get { return _alvo; }
            set {
                _alvo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pairs with Avaliacao in the same way as IdAlvo with Alvo: each must be set separately.
        /// </summary>
        public int? IdAlvoAvaliacao { get; set; }

        public string Avaliacao {
            get { return _avaliacao; }
            set {
                _avaliacao = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pairs with DescarteMotivo; neither setter updates the other.
        /// </summary>
        public int? IdDescarteMotivo { get; set; }

        public string DescarteMotivo {
            get { return _descarteMotivo; }
            set {
                _descarteMotivo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pairs with NovaEmpresaDescricao; neither setter updates the other.
        /// </summary>
        public int? NovaEmpresa { get; set; }

        public string NovaEmpresaDescricao {
            get { return _novaEmpresaDescricao; }
            set {
                _novaEmpresaDescricao = value;
                OnPropertyChanged();
            }
        }

        public int? IdInsumo { get; set; }

        public string Observacao {
            get { return _observacao; }
            set {
                _observacao = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These flags raise no PropertyChanged, so a control bound to one is not updated when code
        /// changes it.
        /// </summary>
        public bool EmAndamento { get; set; }

        public bool LancamentoPlanejamento { get; set; }

        public bool Planejamento { get; set; }

        public bool PlanejamentoHasDetails { get; set; }

        /// <summary>
        /// The ids of the plans this entry executes, as the entry stores them (a JSON array), so
        /// they pass from the plan to the saved entry.
        /// </summary>
        public string IdPlanejamento { get; set; }

        [IgnoreMap]
        public string QRCodeNumeroLote { get; set; }

        /// <summary>
        /// Unlike the list setters, this one raises PropertyChanged, and it does so after null has
        /// been replaced, so a listener reading the property never gets null.
        /// </summary>
        public AtividadeLancamentoLocalizacaoViewModel AtividadeLancamentoLocalizacao {
            get { return _atividadeLancamentoLocalizacao; }
            set {
                _atividadeLancamentoLocalizacao = value ?? new AtividadeLancamentoLocalizacaoViewModel();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing a list raises no PropertyChanged, so a view bound to the old list is not told
        /// of the new one. Changes made after binding belong in the existing list.
        /// </summary>
        public ExtendedList<AtividadeLancamentoFuncionarioViewModel> AtividadeLancamentoFuncionarios {
            get { return _atividadeLancamentoFuncionarios; }
            set { _atividadeLancamentoFuncionarios = value ?? new ExtendedList<AtividadeLancamentoFuncionarioViewModel>(); }
        }

        public ExtendedList<AtividadeLancamentoMefViewModel> AtividadeLancamentoMefs {
            get { return _atividadeLancamentoMefs; }
            set { _atividadeLancamentoMefs = value ?? new ExtendedList<AtividadeLancamentoMefViewModel>(); }
        }

        public ExtendedList<AtividadeLancamentoLoteViewModel> AtividadeLancamentoLotes {
            get { return _atividadeLancamentoLotes; }
            set { _atividadeLancamentoLotes = value ?? new ExtendedList<AtividadeLancamentoLoteViewModel>(); }
        }

        public ExtendedList<AtividadeLancamentoProdutoViewModel> AtividadeLancamentoProdutos {
            get { return _atividadeLancamentoProdutos; }
            set { _atividadeLancamentoProdutos = value ?? new ExtendedList<AtividadeLancamentoProdutoViewModel>(); }
        }

        /// <summary>
        /// The setter stores the reference it is given. Assigning the same list object here and to
        /// AtividadeLancamentoProdutos would make the two share their items.
        /// </summary>
        public ExtendedList<AtividadeLancamentoProdutoViewModel> AtividadeLancamentoProdutosOriginal {
            get { return _atividadeLancamentoProdutosOriginal; }
            set { _atividadeLancamentoProdutosOriginal = value ?? new ExtendedList<AtividadeLancamentoProdutoViewModel>(); }
        }

        public ExtendedList<AtividadeLancamentoColunaPersonalizadaViewModel> AtividadeLancamentoColunasPersonalizadas {
            get { return _atividadeLancamentoColunasPersonalizadas; }
            set { _atividadeLancamentoColunasPersonalizadas = value ?? new ExtendedList<AtividadeLancamentoColunaPersonalizadaViewModel>(); }
        }

        public ExtendedList<AtividadeLancamentoQrCodeViewModel> AtividadeLancamentoQrCodes {
            get { return _atividadeLancamentoQrCodes; }
            set { _atividadeLancamentoQrCodes = value ?? new ExtendedList<AtividadeLancamentoQrCodeViewModel>(); }
        }

        /// <summary>
        /// Origin locations chosen on the form; the lots offered are the ones at these places.
        /// </summary>
        [IgnoreMap]
        public ExtendedList<Localizacao> Localizacoes {
            get { return _localizacoes; }
            set { _localizacoes = value ?? new ExtendedList<Localizacao>(); }
        }

        [IgnoreMap]
        public ExtendedList<LocalizacaoSub> Localizacoessub {
            get { return _localizacoessub; }
            set { _localizacoessub = value ?? new ExtendedList<LocalizacaoSub>(); }
        }

        [IgnoreMap]
        public ExtendedList<LocalizacaoEspecifica> Localizacoesespecifica {
            get { return _localizacoesespecifica; }
            set { _localizacoesespecifica = value ?? new ExtendedList<LocalizacaoEspecifica>(); }
        }

        [IgnoreMap]
        public ExtendedList<Requisicao> Requisicoes {
            get { return _requisicoes; }
            set { _requisicoes = value ?? new ExtendedList<Requisicao>(); }
        }

        #region [ Display texts ]

        /// <summary>
        /// This text is set apart from AtividadeLancamentoFuncionarios and is not recomputed when
        /// that list changes. Code that edits the list also has to set this text.
        /// </summary>
        [IgnoreMap]
        public string DisplayTextFuncionario {
            get { return _displayTextFuncionario; }
            set {
                _displayTextFuncionario = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public string DisplayTextMef {
            get { return _displayTextMef; }
            set {
                _displayTextMef = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public string DisplayTextLocalizacao {
            get { return _displayTextLocalizacao; }
            set {
                _displayTextLocalizacao = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public string DisplayTextLocalizacaoSub {
            get { return _displayTextLocalizacaoSub; }
            set {
                _displayTextLocalizacaoSub = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public string DisplayTextLocalizacaoEspecifica {
            get { return _displayTextLocalizacaoEspecifica; }
            set {
                _displayTextLocalizacaoEspecifica = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Like the other display texts, it is kept in step with AtividadeLancamentoLotes by
        /// whoever edits that list, not here.
        /// </summary>
        [IgnoreMap]
        public string DisplayTextLote {
            get { return _displayTextLote; }
            set {
                _displayTextLote = value;
                OnPropertyChanged();
            }
        }

        [IgnoreMap]
        public string DisplayTextProduto {
            get { return _displayTextProduto; }
            set {
                _displayTextProduto = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set separately from Requisicoes; nothing here derives one from the other.
        /// </summary>
        [IgnoreMap]
        public string DisplayTextRequisicao {
            get { return _displayTextRequisicao; }
            set {
                _displayTextRequisicao = value;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Raised by each notifying setter. Handlers run synchronously on the thread that assigned
        /// the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            // CallerMemberName fills in the calling property's name, so setters call this with no
            // argument. Passing a nameof raises the event for another property instead, as the
            // Atividade setter does for IdAtividade.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
