/*
 * Bindable row for a batch used in an activity entry. It holds the quantity moved, the quantity
 * moved in containers, and a list of container QR code strings. Assigning Lote copies the batch's
 * quantities into the movement fields and clears any typed text, so the views show the new
 * figures. Product, quantity and colour values are then read through Lote. The two View properties
 * parse typed text into the decimal fields. MovimentoRecipienteQrCodeObj carries the QR list as
 * JSON and merges incoming codes into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Utilities;
using Newtonsoft.Json;
using Xamarin.Forms;
using String = FENLEVIA.App.Utilities.String;

namespace FENLEVIA.App.Models.ViewModel
{
    public class AtividadeLancamentoLoteViewModel : INotifyPropertyChanged
    {
        private LoteDTO _lote;
        private decimal _quantidadeMovimento;
        private decimal _quantidadeMovimentoRecipiente;
        private string _quantidadeMovimentoView;
        private string _quantidadeMovimentoRecipienteView;
        private int _idLote;
        private bool _isSelected;

        /// <summary>
        /// Recipiente and the QR list start non-null, so bindings and the JSON merge can use them
        /// before anything is loaded.
        /// </summary>
        public AtividadeLancamentoLoteViewModel() {
            Id = Guid.NewGuid().ToString();
            Recipiente = new Produto();
            MovimentoRecipienteQrCode = new ExtendedList<string>();
        }

        /// <summary>
        /// Only NrLote and IdLote tolerate a null Lote. IdProduto, Produto, Quantidade and
        /// QuantidadeRecipiente need Lote set before they are read.
        /// </summary>
        public string NrLote => Lote?.NrLote;

        [IgnoreMap]
        public int IdProduto => Lote.IdProduto;

        [IgnoreMap]
        public string Produto => Lote.Produto;

        [IgnoreMap]
        public decimal Quantidade => Lote.Quantidade;

        [IgnoreMap]
        public decimal QuantidadeRecipiente => Lote.QuantidadeRecipiente;

        public string IdAtividadeLancamento { get; set; }

        public int IdLote {
            // Returns the batch Id once Lote is set, and otherwise the value assigned, such as one
            // from a mapped record.
            get { return Lote?.Id ?? _idLote; }
            set {
                _idLote = value;
                OnPropertyChanged();
            }
        }
        
        public decimal QuantidadeLote { get; set; }

        /// <summary>
        /// The setter raises no notification. QuantidadeMovimentoView and Lote notify for this
        /// property after writing its field.
        /// </summary>
        public decimal QuantidadeMovimento {
            get { return _quantidadeMovimento; }
            set {
                _quantidadeMovimento = value;
            }
        }
        
        [IgnoreMap]
        public string QuantidadeMovimentoView {
            get {
                // Typed text wins. Otherwise a nonzero amount is formatted and zero shows as
                // empty.
                if (!string.IsNullOrEmpty(_quantidadeMovimentoView))
                    return _quantidadeMovimentoView;
                else if (_quantidadeMovimento != 0)
                    return String.FormatNumber(_quantidadeMovimento);

                return string.Empty;
            }
            set {
                // Text accepted by either String check is kept as typed and not parsed, leaving
                // _quantidadeMovimento unchanged.
                if (String.CheckLastCharIsDot(value) || String.CheckLastCharIsZero(value)) {
                    _quantidadeMovimentoView = value;
                    return;
                }

                // Unreadable text yields 0. The field is written directly, so both this view and
                // QuantidadeMovimento are notified explicitly.
                decimal.TryParse(value, out var quantidadeMovimento);
                _quantidadeMovimento = quantidadeMovimento;
                _quantidadeMovimentoView = String.FormatNumber(quantidadeMovimento);
                OnPropertyChanged();
                OnPropertyChanged(nameof(QuantidadeMovimento));
            }
        }

        /// <summary>
        /// Like QuantidadeMovimento, this setter is silent; its View property and Lote notify for
        /// it.
        /// </summary>
        public decimal QuantidadeMovimentoRecipiente {
            get { return _quantidadeMovimentoRecipiente; }
            set {
                _quantidadeMovimentoRecipiente = value;
            }
        }

        [IgnoreMap]
        public string QuantidadeMovimentoRecipienteView {
            get {
                if (!string.IsNullOrEmpty(_quantidadeMovimentoRecipienteView))
                    return _quantidadeMovimentoRecipienteView;
                else if (_quantidadeMovimentoRecipiente != 0)
                    return String.FormatNumber(_quantidadeMovimentoRecipiente);

                return string.Empty;
            }
            set {
                if (String.CheckLastCharIsDot(value) || String.CheckLastCharIsZero(value)) {
                    _quantidadeMovimentoRecipienteView = value;
                    return;
                }

                decimal.TryParse(value, out var quantidadeMovimentoRecipiente);
                _quantidadeMovimentoRecipiente = quantidadeMovimentoRecipiente;
                _quantidadeMovimentoRecipienteView = String.FormatNumber(quantidadeMovimentoRecipiente);
                OnPropertyChanged();
                OnPropertyChanged(nameof(QuantidadeMovimentoRecipiente));
            }
        }

        [IgnoreMap]
        public Color QuantidadeMovimentoLabelColor {
            get {
                // Returns black only when a batch is set and its product is ProdutoProgramavel. It
                // returns gray otherwise, including before Lote is set.
                if (Lote != null && Lote.ProdutoProgramavel) {
                    return Color.FromHex(Constants.Color.Black);
                }

                return Color.FromHex(Constants.Color.Gray);
            }
        }

        public string Id { get; set; }

        [IgnoreMap]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [CanBeNull]
        [IgnoreMap]
        public LoteDTO Lote {
            get { return _lote; }
            set {
                _lote = value;
                // Setting null keeps the previous movement quantities and typed text.
                if (_lote == null) return;
                QuantidadeMovimento = _lote.Quantidade;
                QuantidadeMovimentoRecipiente = _lote.QuantidadeRecipiente;
                // Clearing the typed text makes the View getters format the copied decimals.
                // Example: a batch with Quantidade 10 shows FormatNumber(10) in
                // QuantidadeMovimentoView.
                _quantidadeMovimentoView = null;
                _quantidadeMovimentoRecipienteView = null;
                OnPropertyChanged(nameof(QuantidadeMovimento));
                OnPropertyChanged(nameof(QuantidadeMovimentoView));
                OnPropertyChanged(nameof(QuantidadeMovimentoRecipiente));
                OnPropertyChanged(nameof(QuantidadeMovimentoRecipienteView));
            }
        }

        [IgnoreMap]
        public Produto Recipiente { get; set; }

        [IgnoreMap]
        public ExtendedList<string> MovimentoRecipienteQrCode { get; set; }

        public string MovimentoRecipienteQrCodeObj {
            get { return JsonConvert.SerializeObject(MovimentoRecipienteQrCode); }
            set {
                // Null, empty or the JSON literal "null" leave the list as is. JsonConvert
                // serializes a null list to that literal.
                if (string.IsNullOrEmpty(value) || value == "null") return;

                var temp = JsonConvert.DeserializeObject<ExtendedList<string>>(value);
                var list = new List<string>();

                // This merges rather than replaces: only codes not already in the list are added,
                // so setting the same JSON twice adds nothing. The check looks only at the
                // existing list. Example: existing [A] with incoming [A, B, B] adds B twice.
                foreach (var item in temp) {
                    if (MovimentoRecipienteQrCode.All(i => i != item)) list.Add(item);
                }

                MovimentoRecipienteQrCode.AddRange(list);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
