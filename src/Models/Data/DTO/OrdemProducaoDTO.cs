/*
 * Represents a production order with its product lines and one icon for them. Assigning Produtos
 * runs CheckIcons, which folds each line's shipping situation into one and sets IconText and
 * IconColor, each raising PropertyChanged. A line that changes later does not update the icon
 * until Produtos is set again or CheckIcons is called. The Descricao getter ignores anything set
 * and always asks ConfigListaExibicao.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FENLEVIA.App.Models.Data.DTO
{
    /// <summary>
    /// Production order, grouped from its product rows in ordens_producao, with the lines loaded
    /// into Produtos. Descricao is always built on read from the configured properties (see
    /// ConfigListaExibicao).
    /// </summary>
    public class OrdemProducaoDTO : IEntityDescricao, INotifyPropertyChanged
    {
        private string _descricao;
        private IEnumerable<OrdemProducaoProdutoDTO> _produtos;
        private string _iconText;
        private Color _iconColor;

        public int IdOC { get; set; }

        /// <summary>
        /// Kept apart from the icon: CheckIcons neither reads nor sets it.
        /// </summary>
        public OrdemProducaoExpedicaoSituacao Situacao { get; set; }

        public int Empresa { get; set; }

        public string NomeEmpresa { get; set; }

        public int IdCliente { get; set; }

        public int IdVendedor { get; set; }

        public DateTime DataAbertura { get; set; }

        public DateTime DataEntrega { get; set; }

        public string NomeCliente { get; set; }

        public string NomeVendedor { get; set; }

        public string CodigoRetornoIntegracao { get; set; }

        public string Descricao
        {
            get => Utilities.Helpers.ConfigListaExibicao.GetOrdemProducaoDescricaoBasedOnSettings(this);
            set => _descricao = value;
        }

        /// <summary>
        /// Setting the lines sets the order's icon from them.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<OrdemProducaoProdutoDTO> Produtos
        {
            get { return _produtos; }
            // Assigning null stores it and then throws ArgumentNullException from Select in
            // CheckIcons.
            set
            {
                _produtos = value;
                CheckIcons();
            }
        }

        public string IconText
        {
            get { return _iconText; }
            // Private, so only CheckIcons changes the icon; it notifies on every set, even when
            // the value is unchanged.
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
        /// Sets the icon from the lines: Encerrado when every line is, Aberto when every line is,
        /// EmAndamento otherwise.
        /// </summary>
        public void CheckIcons()
        {
            // ToList makes SituacaoExpedicao run once per line, even though the list is checked up
            // to twice.
            var situacoes = Produtos.Select(i => i.SituacaoExpedicao()).ToList();

            // Examples: [Encerrado, Encerrado] gives Encerrado; [Aberto, Aberto] gives Aberto;
            // [Aberto, Encerrado] gives EmAndamento. An empty list satisfies the first All, so it
            // gives Encerrado.
            var situacao = situacoes.All(i => i == OrdemProducaoExpedicaoSituacao.Encerrado)
                ? OrdemProducaoExpedicaoSituacao.Encerrado
                : situacoes.All(i => i == OrdemProducaoExpedicaoSituacao.Aberto)
                    ? OrdemProducaoExpedicaoSituacao.Aberto
                    : OrdemProducaoExpedicaoSituacao.EmAndamento;

            // Text and colour both come from OrdemProducaoProdutoDTO's static helpers for the
            // folded situation.
            IconText = OrdemProducaoProdutoDTO.GetIconText(situacao);
            IconColor = OrdemProducaoProdutoDTO.GetIconColor(situacao);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
