/*
 * Rebuilds the product entries of an activity entry from its lots, workers and activity settings.
 * It picks one of three paths by the activity's standard type: harvest or transformation results,
 * seedling transplant products, or per-lot inputs plus stock-altering products. It works on the
 * shared AtividadeLancamento object. It reads lots, workers and the location stage from it, and
 * writes its product list and, on one path, its original-products list. Before rebuilding it
 * snapshots the current list, and afterwards it puts previous entries back in place of regenerated
 * ones for main products the user had selected. It keeps _dontrefreshscreen true while working,
 * clears it with _produto_Tapped on every return, then updates the display text or refreshes the
 * product section.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Services;
using FENLEVIA.App.Utilities.Helpers;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AtividadeLancamento = FENLEVIA.App.Models.Data.AtividadeLancamento;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        #region Métodos Privados

        /// <summary>
        /// sumQuantity makes lots that map to an already listed product add their quantity to it.
        /// forceClear empties the list first, which also leaves the snapshot empty so nothing is
        /// restored at the end.
        /// </summary>
        private async Task LoadprodutosAsync(bool sumQuantity = false, bool forceClear = false)
        {
            // Every return below sets this back to false, and so does the end of the method.
            _dontrefreshscreen = true;
            var produtosAnteriores = new ExtendedList<AtividadeLancamentoProdutoViewModel>();

            if (forceClear)
            {
                // The list is cleared before the snapshot is taken, so with forceClear the
                // previous entries are dropped for good.
                AtividadeLancamento.AtividadeLancamentoProdutos.Clear();
            }

            // Taken before any path changes the list. The final step compares against these
            // entries to bring the user's earlier choices back.
            produtosAnteriores.AddRange(AtividadeLancamento.AtividadeLancamentoProdutos);

            if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Colheita || AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Transformacao)
            {
                // Only lots with a positive movement count, and each product id appears once in
                // the joined text. Lots of products 5, 5 and 7 give "5,7".
                var resultadoColheita = await _produtoResultadoColheita.GetFullByProdutoAsync(string.Join<int>(",", AtividadeLancamento.AtividadeLancamentoLotes.Where(x => x.QuantidadeMovimento > 0).GroupBy(x => x.IdProduto).Select(x => x.Key)));
                // Stays true only while the first lot group is processed. Later groups may then
                // only yield result products already seen in earlier groups.
                var colheitaUnica = true;
                var listresultados = new List<int>();
                // Stays 0 unless the worker-based suggestion below applies, so harvest entries
                // otherwise start with zero quantity.
                var quantidadeColhida = 0.0M;
                // New entries start selected only when a suggested quantity was computed.
                var selected = false;

                // The suggestion is only offered when there are no entries worth keeping, either
                // because the list was just cleared or because it is empty.
                if (forceClear || !AtividadeLancamento.AtividadeLancamentoProdutos.Any())
                {
                    if (Settings.UtilizarUnidadesFuncionarioParaSugestaoQuantidadeColheita)
                    {
                        if (AtividadeLancamento.AtividadeLancamentoFuncionarios
                                               .Where(x => x.Funcionario.TipoFuncionario == TipoFuncionario.Funcao && x.Funcionario.TipoRemuneracao == TipoRemuneracao.Hora)
                                               .Any(x => x.Funcionario.RegistroPonto.Value && x.ValorInformado > 0))
                        {
                            // The check needs one time-clock worker with a value, but the sum
                            // takes every hourly function-type worker. Values 4 and 6 give a
                            // suggested 10.
                            quantidadeColhida = AtividadeLancamento.AtividadeLancamentoFuncionarios.Where(x => x.Funcionario.TipoFuncionario == TipoFuncionario.Funcao && x.Funcionario.TipoRemuneracao == TipoRemuneracao.Hora).Sum(x => x.ValorInformado);
                            selected = true;
                            _deviceActionService.Toast(AppResources.MensagemSugestaoQuantidadeColhida, true);
                        }
                    }
                }

                if (!resultadoColheita.Any())
                {
                    // Without result products, a harvest can only produce the lot product itself,
                    // so moved lots of two or more different products cannot be resolved.
                    if (AtividadeLancamento.AtividadeLancamentoLotes.Where(x => x.QuantidadeMovimento > 0).GroupBy(x => x.IdProduto).Count() > 1)
                    {
                        await DisplayAlert(
                            AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Colheita
                                ? AppResources.TileMensagemAlertaColheita
                                : AppResources.TileMensagemAlertaTransformacao,
                            AppResources.MensagemColheitaApenasUmProduto,
                            AppResources.Ok);

                        // The abort path resets both flags and deselects every lot, moved or not,
                        // so the user must choose the lots again.
                        _produto_Tapped = false;
                        _dontrefreshscreen = false;
                        foreach (var item in AtividadeLancamento.AtividadeLancamentoLotes)
                        {
                            item.IsSelected = false;
                        }
                        return;
                    }

                    // One entry is made for the product of the first moved lot, since the check
                    // above ensures all moved lots share that product.
                    if (AtividadeLancamento.AtividadeLancamentoLotes.Any(x => x.QuantidadeMovimento > 0))
                    {
                        var temp = new AtividadeLancamentoProdutoViewModel
                        {
                            Produto = await _produtoService.GetByIdAsync(AtividadeLancamento.AtividadeLancamentoLotes.First(x => x.QuantidadeMovimento > 0).IdProduto),
                            Fator = 1,
                            Quantidade = quantidadeColhida,
                            IsSelected = selected,
                            IdLote = null
                        };

                        AtividadeLancamento.AtividadeLancamentoProdutos.Add(temp);
                    }
                }
                else
                {
                    // Each lot group adds one entry per result row. The quantity is split over the
                    // result count of all groups, not just the current group.
                    foreach (var item in resultadoColheita.GroupBy(x => x.IdLote))
                    {
                        foreach (var res in resultadoColheita.Where(x => x.IdLote == item.Key))
                        {
                            // From the second group on, a result product not seen in an earlier
                            // group aborts the load. The alert title here is always the harvest
                            // one, even for transformation.
                            if (!colheitaUnica && !listresultados.Any(x => x == res.IdProdutoResultadoColheita))
                            {
                                await DisplayAlert(AppResources.TileMensagemAlertaColheita, AppResources.MensagemColheitaApenasUmProduto, AppResources.Ok);

                                _produto_Tapped = false;
                                _dontrefreshscreen = false;
                                foreach (var items in AtividadeLancamento.AtividadeLancamentoLotes)
                                {
                                    items.IsSelected = false;
                                }
                                return;
                            }
                            listresultados.Add(res.IdProdutoResultadoColheita);
                        }
                        var tempList = new ExtendedList<AtividadeLancamentoProdutoViewModel>();
                        foreach (var i in resultadoColheita.Where(x => x.IdLote == item.Key))
                        {
                            // Floor keeps whole units per entry. Ten split over three results
                            // gives 3 each, and the remainder is handled below.
                            tempList.Add(new AtividadeLancamentoProdutoViewModel
                            {
                                Produto = await _produtoService.GetByIdAsync(i.IdProdutoResultadoColheita),
                                Fator = 1,
                                Quantidade = System.Math.Floor(quantidadeColhida / resultadoColheita.Count()),
                                IsSelected = selected,
                                IdLote = null
                            });
                        }

                        // Only the last lot group takes the remainder. quantidadeColhida is
                        // nonzero only when the list was empty or cleared, so the existing list
                        // sum here covers just the earlier groups.
                        if (tempList.Any() && quantidadeColhida > 0 && Equals(item.Key, resultadoColheita.GroupBy(x => x.IdLote).Last().Key))
                        {
                            // Puts the rounding remainder on the last item of the last lot group, so
                            // 3, 3, 3 becomes 3, 3, 4 for a total of 10.
                            var restante = quantidadeColhida - AtividadeLancamento.AtividadeLancamentoProdutos.Sum(x => x.Quantidade) - tempList.Sum(x => x.Quantidade);
                            if (restante > 0)
                            {
                                // tempList.Any() was checked above, so LastOrDefault returns an
                                // entry here.
                                tempList.LastOrDefault().Quantidade += restante;
                            }
                        }
                        AtividadeLancamento.AtividadeLancamentoProdutos.AddRange(tempList);
                        colheitaUnica = false;
                    }
                }
            }
            else if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.TransplanteDeMudas)
            {
                // Each own-production product and production container is offered at zero quantity
                // and unselected, with itself as main product.
                foreach (var p in (await _produtoService.GetAllByTipoAsync(TipoProduto.ProducaoPropria, TipoProduto.RecipienteProducao)))
                {
                    // Se não for duplicado, add na lista.
                    if (!AtividadeLancamento.AtividadeLancamentoProdutos.Any(x => (x.IdProdutoPrincipal == p.Id) && x.IdProduto == p.Id))
                    {
                        AtividadeLancamento.AtividadeLancamentoProdutos.Add(new AtividadeLancamentoProdutoViewModel
                        {
                            Produto = p,
                            Fator = 1,
                            Quantidade = 0m,
                            IsSelected = false,
                            IdLote = null,
                            IdProdutoPrincipal = p.Id
                        });
                    }
                }
            }
            else
            {
                // Subtracting activities and stage or location changes take stock out, so their
                // entries get factor -1. All others get +1.
                var fator = (AtividadeLancamento.Atividade.Tipo == TipoAtividade.SubtraiEstoqueDoInsumo ||
                             AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.SubtraiQTInsumoUsadoLote || AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.AlteracaoEstagio ||
                             AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.AlteracaoLocalizacao) ? -1 : 1;

                // Lot-derived inputs are only computed for non-normal activities outside editing.
                // When editing, the stored entries are kept as they are.
                if (AtividadeLancamento.Atividade.AtividadePadrao != AtividadePadrao.Normal && !_editing)
                {
                    if (AtividadeLancamento.Atividade.InformarLotes)
                    {
                        // These activities need a selected lot to derive inputs from. Without one
                        // the load stops before touching either list.
                        if (!AtividadeLancamento.AtividadeLancamentoLotes.Any(x => x.IsSelected))
                        {
                            _deviceActionService.Toast(AppResources.MensagemSelecioneLote, false);
                            _produto_Tapped = false;
                            _dontrefreshscreen = false;
                            return;
                        }
                    }

                    // The original list is rebuilt from scratch on each load, unlike the working
                    // list, which keeps its entries.
                    AtividadeLancamento.AtividadeLancamentoProdutosOriginal.Clear();

                    /*Retorna e soma todos os insumos que envolvem o(s) lote(s)*/
                    foreach (var l in AtividadeLancamento.AtividadeLancamentoLotes.Where(x => x.IsSelected))
                    {
                        // The location stage narrows the lookup for every standard except
                        // SubtraiQTInsumoUsadoLote, which passes null instead.
                        var produtosAtividade = await _produtoPorAtividadeService.GetProdutoByAtividade(l.IdProduto, AtividadeLancamento.Atividade.AtividadePadrao, AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.SubtraiQTInsumoUsadoLote ? null : (int?)AtividadeLancamento.AtividadeLancamentoLocalizacao.IdEstagio);
                        foreach (var p in produtosAtividade)
                        {
                            // Each main and product pair is recorded once. With several lots, the
                            // original list keeps the quantity computed for the first lot that
                            // yields the pair.
                            if (!AtividadeLancamento.AtividadeLancamentoProdutosOriginal.Any(x => (x.IdProdutoPrincipal == p.IdProdutoPrincipal) && x.IdProduto == p.IdProduto))
                            {
                                var ps = await _produtoService.GetByIdAsync(p.IdProduto);
                                // Per-unit quantity times the lot's moved amount. For example, 0.5
                                // per unit over 100 units gives 50.
                                var qtd = p.Quantidade * AtividadeLancamento.AtividadeLancamentoLotes.First(x => x.IdLote == l.IdLote).QuantidadeMovimento;
                                // Keeps the sign so the rounding below can work on the magnitude.
                                int qtdFator = qtd < 0 ? -1 : 1; //FORÇO A SER NEGATIVO

                                if (ps.TipoNovo == TipoProduto.RecipienteProducao)
                                {
                                    // Rounds away from zero, so -2.3 becomes -3 and 2.1 becomes 3.
                                    // Math.Ceiling alone would turn -2.3 into -2.
                                    qtd = Math.Ceiling(Math.Abs(qtd)) * qtdFator;
                                }

                                AtividadeLancamento.AtividadeLancamentoProdutosOriginal.Add(new AtividadeLancamentoProdutoViewModel
                                {
                                    IdProdutoPrincipal = p.IdProdutoPrincipal,
                                    Quantidade = qtd,
                                    QuantidadeOriginal = p.Quantidade,
                                    IsSelected = true,
                                    Produto = ps,
                                    IdLote = l.IdLote,
                                    Fator = fator
                                });
                            }

                            // A pair missing from the working list is added with this lot's
                            // quantity. An existing pair is only increased when sumQuantity is
                            // set.
                            if (!AtividadeLancamento.AtividadeLancamentoProdutos.Any(x => (x.IdProdutoPrincipal == p.IdProdutoPrincipal) && x.IdProduto == p.IdProduto))
                            {
                                var ps = await _produtoService.GetByIdAsync(p.IdProduto);
                                var qtd = p.Quantidade * l.QuantidadeMovimento;
                                int qtdFator = qtd < 0 ? -1 : 1; //FORÇO A SER NEGATIVO

                                if (ps.TipoNovo == TipoProduto.RecipienteProducao)
                                {
                                    qtd = Math.Ceiling(Math.Abs(qtd)) * qtdFator; //sempre para cima, não pode ter 0,5 na qtd
                                }

                                AtividadeLancamento.AtividadeLancamentoProdutos.Add(new AtividadeLancamentoProdutoViewModel
                                {
                                    IdProdutoPrincipal = p.IdProdutoPrincipal,
                                    Quantidade = qtd,
                                    QuantidadeOriginal = p.Quantidade,
                                    IsSelected = true,
                                    Produto = ps,
                                    IdLote = l.IdLote,
                                    Fator = fator
                                });
                            }
                            else if (sumQuantity)
                            {
                                // Reuses the product already on the listed entry instead of
                                // fetching it again.
                                var ps = AtividadeLancamento.AtividadeLancamentoProdutos.First(x => (x.IdProdutoPrincipal == p.IdProdutoPrincipal) && x.IdProduto == p.IdProduto).Produto;
                                var qtd = p.Quantidade * AtividadeLancamento.AtividadeLancamentoLotes.First(x => x.IdLote == l.IdLote).QuantidadeMovimento;
                                int qtdFator = qtd < 0 ? -1 : 1; //FORÇO A SER NEGATIVO

                                if (ps.TipoNovo == TipoProduto.RecipienteProducao)
                                {
                                    qtd = Math.Ceiling(Math.Abs(qtd)) * qtdFator; //sempre para cima, não pode ter 0,5 na qtd
                                }

                                // Two lots each moving 100 at 0.5 per unit give 50 plus 50, a
                                // total of 100. Without sumQuantity the entry stays at 50.
                                AtividadeLancamento.AtividadeLancamentoProdutos.First(x => (x.IdProdutoPrincipal == p.IdProdutoPrincipal) && x.IdProduto == p.IdProduto).Quantidade += qtd;
                            }
                        }
                    }
                }

                //Adiciona os produtos que compoem as caldas e substratos compostos que são acrescentados no estoque na suas unidades de medida
                //no produto pai e na quantidade correta
                if (AtividadeLancamento.Atividade.AlteraInsumo)
                {
                    IEnumerable<Produto> produtos;

                    // Adding stock fetches fewer product types than other activities. Packaging,
                    // filled and production containers, and seeds are left out.
                    if (AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo)
                    {
                        produtos = await _produtoService.GetAllByTipoAsync(TipoProduto.CaldaAgrotoxico, TipoProduto.FormulacaoFertilizante,
                            TipoProduto.Agrotoxico, TipoProduto.Fertilizante, TipoProduto.Outros, TipoProduto.Substrato, TipoProduto.SubstratoComposto);
                    }
                    else
                    {
                        produtos = await _produtoService.GetAllByTipoAsync(TipoProduto.CaldaAgrotoxico, TipoProduto.FormulacaoFertilizante,
                          TipoProduto.Agrotoxico, TipoProduto.Embalagem, TipoProduto.Fertilizante, TipoProduto.Outros, TipoProduto.RecipientePreenchido,
                          TipoProduto.RecipienteProducao, TipoProduto.SementeMudaEstaca, TipoProduto.Substrato, TipoProduto.SubstratoComposto);

                    }

                    // Fetched once for the activity standard and filtered per main product in the
                    // loop, instead of one call per product.
                    var produtosAtividade = await _produtoPorAtividadeService.GetProdutoByAtividade(AtividadeLancamento.Atividade.AtividadePadrao);

                    foreach (var p in produtos)
                    {
                        if (!AtividadeLancamento.AtividadeLancamentoProdutos.Any(x => (x.IdProdutoPrincipal == p.Id) && x.IdProduto == p.Id))
                        {
                            // SubtraiQTInsumoUsadoLote gives -1. When adding stock, composite
                            // products (substrate, spray mix, fertilizer formulation) get +1 and
                            // other types -1. Any other activity uses the factor computed above.
                            AtividadeLancamento.AtividadeLancamentoProdutos.Add(new AtividadeLancamentoProdutoViewModel
                            {
                                Produto = p,
                                Fator = AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.SubtraiQTInsumoUsadoLote ? -1 :
                                        AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo ? (p.TipoNovo == TipoProduto.SubstratoComposto ||
                                                                                                                       p.TipoNovo == TipoProduto.CaldaAgrotoxico
                                                                                                                       || p.TipoNovo == TipoProduto.FormulacaoFertilizante ? 1 : -1) : fator,
                                Quantidade = 0m,
                                IsSelected = false,
                                IdLote = null,
                                IdProdutoPrincipal = p.Id,
                                QuantidadeOriginal = AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.SubtraiQTInsumoUsadoLote ? -1 :
                                                     AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo &&
                                                     p.TipoNovo != TipoProduto.SubstratoComposto && p.TipoNovo != TipoProduto.CaldaAgrotoxico && p.TipoNovo != TipoProduto.FormulacaoFertilizante
                                                     ? -1 : 0
                            });
                        }

                        /*Nesse caso adiciona os caldas e substratos compostos que envolvem o produto principal*/
                        if (AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo)
                        {
                            // Every component of the main product is added here, unless the list
                            // already holds it for that main product, so a reload without clearing
                            // the list does not repeat it.
                            foreach (var c in produtosAtividade.Where(x => x.IdProdutoPrincipal == p.Id))
                            {
                                // Takes the component from the list already loaded when possible,
                                // so the service is only called for products outside the fetched
                                // types.
                                var temp = produtos.Any(x => x.Id == c.IdProduto) ? produtos.First(x => x.Id == c.IdProduto) : await _produtoService.GetByIdAsync(c.IdProduto);

                                // A component that cannot be found is skipped.
                                if (temp != null && !AtividadeLancamento.AtividadeLancamentoProdutos.Any(x => x.IdProdutoPrincipal == p.Id && x.IdProdutoCompoe == temp.Id))
                                {
                                    // Components always get factor -1 and carry their per-unit
                                    // amount in QuantidadeOriginal. The quantity starts at 0 until
                                    // the user fills it in.
                                    AtividadeLancamento.AtividadeLancamentoProdutos.Add(new AtividadeLancamentoProdutoViewModel
                                    {
                                        IsSelected = false,
                                        Quantidade = 0m,
                                        Fator = -1,
                                        QuantidadeOriginal = c.Quantidade,
                                        Produto = temp,
                                        IdProdutoCompoe = temp.Id,
                                        ProdutoPrincipal = p,
                                        IdProdutoPrincipal = p.Id
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // Empty after forceClear, and on the first load of an empty list.
            if (produtosAnteriores.Any())
            {
                // Removes regenerated entries, including their components, for each main product
                // the user had selected, then adds back the previous entries no longer in the list.
                foreach (var pa in produtosAnteriores.Where(x => x.IsSelected))
                {
                    // For a previously selected entry with main product 12, every freshly built
                    // entry for main product 12 is dropped, so the user's earlier entry is not
                    // doubled.
                    AtividadeLancamento.AtividadeLancamentoProdutos.RemoveAll(x => x.IdProdutoPrincipal == pa.IdProdutoPrincipal);
                    AtividadeLancamento.AtividadeLancamentoProdutos.RemoveAll(x => x.IdProdutoCompoe == pa.IdProdutoPrincipal);
                }
                // Previous entries no longer in the list are appended, selected or not. Unselected
                // ones that stayed in the list can still sit next to fresh copies of the same product.
                AtividadeLancamento.AtividadeLancamentoProdutos.AddRange(produtosAnteriores.Where(x => !AtividadeLancamento.AtividadeLancamentoProdutos.Any(y => ReferenceEquals(y, x))).ToList());
            }

            // Cleared here too, like on each early return, before the screen is updated.
            _produto_Tapped = false;
            _dontrefreshscreen = false;
            // When every entry has zero quantity, or the list is empty, only the summary text is
            // refreshed. Otherwise the product section of the screen is refreshed.
            if (!AtividadeLancamento.AtividadeLancamentoProdutos.Where(x => x.Quantidade != 0).Any())
            {
                Utilities.Helpers.AtividadeLancamento.UpdateDisplayText(AtividadeLancamento);
            }
            else
            {
                await UpdateScreenAsync(ETableSection.Produto, false);
            }
        }



        #endregion
    }
}
