/*
 * Holds a lot row extended with display fields and the amounts typed for a movement. Each quantity
 * has a decimal property and a text View property. The View setter parses the text, keeps the
 * decimal in step and raises PropertyChanged for both, while the plain decimal setters raise
 * nothing. Descricao notifies as well, so a list can refresh the row's text.
 */
using FENLEVIA.App.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FENLEVIA.App.Models.Data.DTO
{
    /// <summary>
    /// Lot with the display names LoteRepository's query adds (product, location levels, cycle,
    /// stage, situation and status), plus the quantities being moved from it in the entry or
    /// shipment at hand.
    /// </summary>
    public class LoteDTO : Lote, INotifyPropertyChanged, ICloneable
    {
        private string _descricao;
        private decimal _quantidadeMovimento;
        private decimal _quantidadeMovimentoRecipiente;
        /// <summary>
        /// Text for the entry field; when it is non-empty, the getter returns it ahead of the
        /// number.
        /// </summary>
        private string _quantidadeMovimentoView;
        private string _quantidadeMovimentoRecipienteView;

        public string Produto { get; set; }

        public string Localizacao { get; set; }

        public string LocalizacaoId { get; set; }

        public string LocalizacaoSub { get; set; }

        /// <summary>
        /// Nullable, so a row without a sub-location id carries null here.
        /// </summary>
        public int? LocalizacaoSubId { get; set; }

        public string LocalizacaoEspecifica { get; set; }

        public int? LocalizacaoEspecificaId { get; set; }

        public string CicloProdutivo { get; set; }

        public string Estagio { get; set; }

        public string Situacao { get; set; }

        public string Status { get; set; }

        public bool SituacaoProducao { get; set; }

        public bool SituacaoAtividade { get; set; }

        public string SituacaoColor { get; set; }

        /// <summary>
        /// Display text, built by the lists from the configured properties.
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Not a column, so sqlite-net neither reads nor writes it with the row.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<ProdutoComercial> ProdutosComerciais { get; set; }

        /// <summary>
        /// Set this way, the number raises no notification and leaves _quantidadeMovimentoView as
        /// it was, and the View getter keeps returning that text while it is non-empty.
        /// </summary>
        public decimal QuantidadeMovimento
        {
            get { return _quantidadeMovimento; }
            set { _quantidadeMovimento = value; }
        }

        public string QuantidadeMovimentoView
        {
            get
            {
                // Order: stored text first, then the formatted number when non-zero, otherwise
                // empty; so 0 with no stored text shows as an empty field.
                if (!string.IsNullOrEmpty(_quantidadeMovimentoView))
                    return _quantidadeMovimentoView;
                else if (_quantidadeMovimento != 0)
                    return Utilities.String.FormatNumber(_quantidadeMovimento);

                return string.Empty;
            }
            set
            {
                // While either helper accepts the text, it is kept as typed and the number keeps
                // its old value.
                if (Utilities.String.CheckLastCharIsDot(value) || Utilities.String.CheckLastCharIsZero(value))
                {
                    // On this path no PropertyChanged is raised and _quantidadeMovimento is left
                    // untouched.
                    _quantidadeMovimentoView = value;
                    return;
                }

                // Unparsable text becomes 0 (current culture).
                decimal.TryParse(value, out var quantidadeMovimento);
                // The number and the text are both rebuilt from the parsed value, so the field
                // shows FormatNumber's form rather than the raw input.
                _quantidadeMovimento = quantidadeMovimento;
                _quantidadeMovimentoView = Utilities.String.FormatNumber(quantidadeMovimento);
                // Both properties notify, since a binding may watch either the text or the number.
                OnPropertyChanged();
                OnPropertyChanged(nameof(QuantidadeMovimento));
            }
        }

        /// <summary>
        /// Same rules as QuantidadeMovimento, for the amount measured by container.
        /// </summary>
        public decimal QuantidadeMovimentoRecipiente
        {
            get { return _quantidadeMovimentoRecipiente; }
            set { _quantidadeMovimentoRecipiente = value; }
        }

        public string QuantidadeMovimentoRecipienteView
        {
            get
            {
                if (!string.IsNullOrEmpty(_quantidadeMovimentoRecipienteView))
                    return _quantidadeMovimentoRecipienteView;
                else if (_quantidadeMovimentoRecipiente != 0)
                    return Utilities.String.FormatNumber(_quantidadeMovimentoRecipiente);

                return string.Empty;
            }
            set
            {
                // Same rules as the QuantidadeMovimentoView setter, applied to the container
                // quantity.
                if (Utilities.String.CheckLastCharIsDot(value) || Utilities.String.CheckLastCharIsZero(value))
                {
                    _quantidadeMovimentoRecipienteView = value;
                    return;
                }

                decimal.TryParse(value, out var quantidadeMovimentoRecipiente);
                _quantidadeMovimentoRecipiente = quantidadeMovimentoRecipiente;
                _quantidadeMovimentoRecipienteView = Utilities.String.FormatNumber(quantidadeMovimentoRecipiente);
                OnPropertyChanged();
                OnPropertyChanged(nameof(QuantidadeMovimentoRecipiente));
            }
        }

        /// <summary>
        /// Shallow copy: ProdutosComerciais is shared with the original.
        /// </summary>
        public object Clone()
        {
            // The event's delegate field is copied too, so handlers attached to the original also
            // receive the clone's notifications.
            return MemberwiseClone();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
