using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Utilities.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FENLEVIA.App.Models.Data.DTO
{
    /// <summary>
    /// Product line of a production order being shipped, with the lots chosen for it. Descricao is
    /// always built on read from the configured properties (see ConfigListaExibicao).
    /// </summary>
    public class OrdemProducaoProdutoDTO : OrdemProducaoProduto, IEntityDescricao, INotifyPropertyChanged
    {
        private string _descricao;
        private string _lotesSelecionadosExpedicao;
        private string _iconText;
        private Color _iconColor;

        public string Descricao
        {
            get => Utilities.Helpers.ConfigListaExibicao.GetOrdemProducaoProdutoDescricaoBasedOnSettings(this);
            set => _descricao = value;
        }

        /// <summary>
        /// JSON array of the LoteDTO chosen for this line, each carrying in QuantidadeMovimento the
        /// quantity it covers. An empty string means no lot. Every change refreshes the balance,
        /// the remove icon and the situation icon.
        /// </summary>
        public string LotesSelecionadosExpedicao
        {
            get { return _lotesSelecionadosExpedicao; }
            set
            {
                _lotesSelecionadosExpedicao = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PropQuantidadeSaldoAtual));
                OnPropertyChanged(nameof(AllowDeleteLotes));
                CheckIcons();
            }
        }

        /// <summary>
        /// The lots of LotesSelecionadosExpedicao, read anew on every call, so changing an item
        /// does not change the line.
        /// </summary>
        public IEnumerable<LoteDTO> OLotesSelecionadosExpedicao =>
            string.IsNullOrEmpty(LotesSelecionadosExpedicao)
                ? new List<LoteDTO>()
                : JsonConvert.DeserializeObject<List<LoteDTO>>(LotesSelecionadosExpedicao);

        /// <summary>
        /// QuantidadeSaldo minus what the chosen lots cover.
        /// </summary>
        public decimal PropQuantidadeSaldoAtual => this.QuantidadeSaldoAtual();

        /// <summary>
        /// The remove-lots icon shows only while the line has lots.
        /// </summary>
        public bool AllowDeleteLotes => OLotesSelecionadosExpedicao.Any();

        public string IconText
        {
            get { return _iconText; }
            private set
            {
                _iconText = value;
                OnPropertyChanged();
            }
        }

        public Color IconColor
        {
            get { return _iconColor; }
            private set
            {
                _iconColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the icon from the line's shipping situation.
        /// </summary>
        public void CheckIcons()
        {
            var situacao = SituacaoExpedicao();
            IconText = GetIconText(situacao);
            IconColor = GetIconColor(situacao);
        }

        /// <summary>
        /// Encerrado once nothing is left to ship, EmAndamento while chosen lots cover part of the
        /// balance, Aberto while no lot is chosen.
        /// </summary>
        internal OrdemProducaoExpedicaoSituacao SituacaoExpedicao()
        {
            if (PropQuantidadeSaldoAtual <= 0)
                return OrdemProducaoExpedicaoSituacao.Encerrado;

            return OLotesSelecionadosExpedicao.Any()
                ? OrdemProducaoExpedicaoSituacao.EmAndamento
                : OrdemProducaoExpedicaoSituacao.Aberto;
        }

        /// <summary>
        /// Glyph of each shipping situation; the order list (OrdemProducaoDTO) shows the same.
        /// </summary>
        internal static string GetIconText(OrdemProducaoExpedicaoSituacao situacao)
        {
            switch (situacao)
            {
                case OrdemProducaoExpedicaoSituacao.Encerrado:
                    return FontAwesome.CheckCircle;
                case OrdemProducaoExpedicaoSituacao.EmAndamento:
                    return FontAwesome.Adjust;
                default:
                    return FontAwesome.Circle;
            }
        }

        internal static Color GetIconColor(OrdemProducaoExpedicaoSituacao situacao)
        {
            switch (situacao)
            {
                case OrdemProducaoExpedicaoSituacao.Encerrado:
                    return Color.FromHex(Constants.Color.Primary);
                case OrdemProducaoExpedicaoSituacao.EmAndamento:
                    return Color.FromHex(Constants.Color.Accent);
                default:
                    return Color.FromHex(Constants.Color.Gray);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
