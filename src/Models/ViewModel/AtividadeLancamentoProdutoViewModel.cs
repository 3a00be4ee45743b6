/*
 * Bindable row for a product quantity in an activity entry. Amounts are typed through
 * QuantidadeView, parsed, and given the sign that Fator demands. They are then stored in
 * Quantidade, which marks the row selected whenever it is nonzero. IdProduto, DescricaoProduto and
 * TipoNovo read through the attached Produto when it carries them and fall back to stored values.
 * IgnoreMap members stay out of AutoMapper mappings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Utilities;
using String = FENLEVIA.App.Utilities.String;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoProdutoViewModel : INotifyPropertyChanged
    {
        private string _quantidadeView;
        private decimal _quantidade;
        private bool _isSelected;
        private int _idProduto;
        private string _descricaoProduto;
        private TipoProduto _tipoNovo;

        /// <summary>
        /// Produto starts as an empty object, so IdProduto falls back to _idProduto until
        /// Produto.Id is nonzero.
        /// </summary>
        public AtividadeLancamentoProdutoViewModel() {
            Id = System.Guid.NewGuid().ToString();
            Produto = new Produto();
        }

        public string IdAtividadeLancamento { get; set; }
        public int IdProduto {
            get { return Produto != null && Produto.Id != 0 ? Produto.Id : _idProduto; }
            set {
                _idProduto = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Here only its sign matters: QuantidadeView uses it to set the sign of parsed amounts,
        /// and zero keeps the typed sign.
        /// </summary>
        public int Fator { get; set; }

        [IgnoreMap]
        public string QuantidadeView {
            get {
                // Typed text wins. Otherwise a nonzero Quantidade is formatted and zero shows as
                // empty.
                if (!string.IsNullOrEmpty(_quantidadeView))
                    return _quantidadeView;
                else if (_quantidade != 0)
                    return String.FormatNumber(_quantidade);

                return string.Empty;
            }
            set {
                // Text accepted by either String check is stored as typed, without parsing, sign
                // correction or selection change.
                if (String.CheckLastCharIsDot(value) || String.CheckLastCharIsZero(value)) {
                    _quantidadeView = value;
                    return;
                }

                decimal.TryParse(value, out var quantidade);

                // Forces the amount's sign to match Fator. Example: Fator -1 with 5 typed stores
                // -5; Fator 2 with -3 typed stores 3; Fator 0 keeps the typed sign.
                if (Fator < 0 && quantidade > 0 || Fator > 0 && quantidade < 0) {
                    quantidade *= -1;
                }

                Quantidade = quantidade;
                _quantidadeView = String.FormatNumber(quantidade);
                OnPropertyChanged();
            }
        }

        public decimal Quantidade {
            get { return _quantidade; }
            set {
                _quantidade = value;
                // Any nonzero amount selects the row and zero deselects it, so negative amounts
                // from a negative Fator stay selected.
                IsSelected = value != 0;
                OnPropertyChanged();
            }
        }

        public DateTime DataAlteracao { get; set; }

        public string Id { get; set; }
        public string DescricaoProduto {
            get { return Produto?.Descricao ?? _descricaoProduto; }
            set { _descricaoProduto = value; }
        }

        [IgnoreMap]
        public Produto Produto { get; set; }

        [IgnoreMap]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                OnPropertyChanged();
            }
        }
        
        #region [ Editable ]
        public int? Empresa { get; set; }

        public int? IdLote { get; set; }

        public decimal QuantidadeOriginal { get; set; }
        
        public TipoProduto TipoNovo {
            // The stored value is returned only when Produto is null or yields no TipoNovo. The
            // setter raises no notification.
            get { return Produto?.TipoNovo ?? _tipoNovo; }
            set { _tipoNovo = value; }
        }

        public int? IdProdutoCompoe { get; set; }
        public int? IdProdutoPrincipal { get; set; }

        [IgnoreMap]
        public Produto ProdutoPrincipal { get; set; }

        public string QRCodeNumeroLoteReservado { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
