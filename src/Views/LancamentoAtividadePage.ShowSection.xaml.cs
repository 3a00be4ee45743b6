/*
 * Builds the rows of the activity-entry table on demand, one section per ETableSection value, so
 * the form only grows the parts a given entry needs. ShowAsync is the single entry point: for most
 * values it creates a cell, binds its text to a property path, wraps it in a TableSection and
 * inserts it at the position given by GetIndextableForSection through TableAddSectionAt. It then
 * wires the cell's tap handler and, where there is one, the OnAdd handler of the related
 * collection on AtividadeLancamento. The cell and section fields are shared page state, and a
 * non-null cell field is what marks a section as already shown, so repeated calls leave the table
 * unchanged.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Annotations;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using MenuItem = Xamarin.Forms.MenuItem;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        /// <summary>
        /// Adds the section for e to the table if it is not there yet; aux only matters for
        /// CicloProdutivo, where it decides whether the cycle cell gets its tap handler. Each
        /// branch awaits the insertion before wiring events, so handlers are attached to a cell
        /// that is already part of the table.
        /// </summary>
        private async Task ShowAsync(ETableSection e, bool aux = false)
        {
            // Every case except Data follows the same pattern guarded by a null check on its cell
            // field: build the cell once, insert once, subscribe once. If a cell field is reset to
            // null, the next call for that value rebuilds and reinserts the section.
            switch (e)
            {
                case ETableSection.Data:
                    // The activity section is expected to hold a single row before the date and
                    // time pickers are added. Example: first call sees Count 1 and adds three
                    // pickers, making Count 4; any later call fails the check, so the pickers are
                    // never added twice.
                    if (TableSectionAtividade.Count == 1)
                    {
                        // The date picker goes first and the start and end time pickers follow, so
                        // the rows read date, start, end in that order.
                        TableSectionAtividade.Add(DatePickerData);
                        TableSectionAtividade.Add(TimePickerCellHoraInicial);
                        TableSectionAtividade.Add(TimePickerCellHoraFinal);
                    }
                    break;
                case ETableSection.Funcionario:
                    // Builds the employee section once; the null check makes later calls with
                    // Funcionario a no-op.
                    if (TextCellFuncionario == null)
                    {
                        TextCellFuncionario = new ExtendedTextCell();
                        // The binding path is only a property name, resolved against whatever
                        // binding context the cell receives, so the row shows the summary text for
                        // the selected employees.
                        TextCellFuncionario.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextFuncionario));

                        TableSectionFuncionario = new TableSection(AppResources.TitleFuncionario)
                        {
                            TextCellFuncionario
                        };
                        // The section is placed at the index computed for Funcionario rather than
                        // appended, so its position does not depend on the order in which sections
                        // are shown.
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Funcionario), TableSectionFuncionario);


                        // Removing the handler before adding it keeps Tapped from holding it
                        // twice, which would open the picker twice per tap.
                        TextCellFuncionario.Tapped -= TextCellFuncionario_Tapped;
                        TextCellFuncionario.Tapped += TextCellFuncionario_Tapped;
                        // The employee list is reloaded before the OnAdd handler is attached, so
                        // whatever the reload does to the collection happens before
                        // Funcionarios_OnAdd is listening.
                        await ReloadFuncionarios();
                        // The same remove-then-add pair keeps Funcionarios_OnAdd registered
                        // exactly once on the collection, even if it had been attached earlier.
                        AtividadeLancamento.AtividadeLancamentoFuncionarios.OnAdd -= Funcionarios_OnAdd;
                        AtividadeLancamento.AtividadeLancamentoFuncionarios.OnAdd += Funcionarios_OnAdd;
                    }
                    break;
                case ETableSection.Mef:
                    // Same lazy build as the employee section, but for the Mef rows and their
                    // collection.
                    if (TextCellMef == null)
                    {
                        TextCellMef = new ExtendedTextCell();
                        TextCellMef.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextMef));

                        TableSectionMef = new TableSection(AppResources.TitleMef)
                        {
                            TextCellMef
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Mef), TableSectionMef);

                        TextCellMef.Tapped -= TextCellMef_Tapped;
                        TextCellMef.Tapped += TextCellMef_Tapped;
                        // As with employees, ReloadMefs finishes before Mefs_OnAdd is subscribed,
                        // so the reload runs without that handler reacting to it.
                        await ReloadMefs();
                        AtividadeLancamento.AtividadeLancamentoMefs.OnAdd -= Mefs_OnAdd;
                        AtividadeLancamento.AtividadeLancamentoMefs.OnAdd += Mefs_OnAdd;
                    }
                    break;

                case ETableSection.LocalizacaoOrigem:
                    // For planning entries the origin location section is skipped entirely; return
                    // leaves the method, which here has the same effect as break because nothing
                    // follows the switch.
                    if (AtividadeLancamento.Planejamento)
                        return;
                    if (TextCellLocalizacao == null)
                    {
                        TextCellLocalizacao = new ExtendedTextCell();
                        TextCellLocalizacao.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextLocalizacao));

                        TableSectionLocalizacao = new TableSection(AppResources.TitleLocalizacaoOrigem)
                        {
                            TextCellLocalizacao
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoOrigem), TableSectionLocalizacao);
                        TextCellLocalizacao.Tapped -= TextCellLocalizacao_Tapped;
                        TextCellLocalizacao.Tapped += TextCellLocalizacao_Tapped;
                        // Localizacoes_OnAdd is attached only after the section exists, so it
                        // always has a cell to update.
                        AtividadeLancamento.Localizacoes.OnAdd -= Localizacoes_OnAdd;
                        AtividadeLancamento.Localizacoes.OnAdd += Localizacoes_OnAdd;
                    }
                    break;
                case ETableSection.LocalizacaoSubOrigem:
                    // Planning entries skip the origin sub-location as well, matching the origin
                    // location check above.
                    if (AtividadeLancamento.Planejamento)
                        return;
                    if (TextCellLocalizacaoSub == null)
                    {
                        TextCellLocalizacaoSub = new ExtendedTextCell();
                        TextCellLocalizacaoSub.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextLocalizacaoSub));

                        // The section has no title, so it reads as a continuation of the origin
                        // location section placed before it.
                        TableSectionLocalizacaoSub = new TableSection()
                        {
                            TextCellLocalizacaoSub
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoSubOrigem), TableSectionLocalizacaoSub);
                        TextCellLocalizacaoSub.Tapped -= TextCellLocalizacaoSub_Tapped;
                        TextCellLocalizacaoSub.Tapped += TextCellLocalizacaoSub_Tapped;
                        AtividadeLancamento.Localizacoessub.OnAdd -= LocalizacoesSub_OnAdd;
                        AtividadeLancamento.Localizacoessub.OnAdd += LocalizacoesSub_OnAdd;
                    }
                    break;
                case ETableSection.LocalizacaoEspecificaOrigem:
                    // Planning entries also skip the specific origin location, so none of the
                    // three origin levels are shown for them.
                    if (AtividadeLancamento.Planejamento)
                        return;
                    if (TextCellLocalizacaoEspecifica == null)
                    {
                        TextCellLocalizacaoEspecifica = new ExtendedTextCell();
                        TextCellLocalizacaoEspecifica.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextLocalizacaoEspecifica));

                        // Untitled for the same reason as the sub-location section: it continues
                        // the origin location group.
                        TableSectionLocalizacaoEspecifica = new TableSection()
                        {
                            TextCellLocalizacaoEspecifica
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoEspecificaOrigem), TableSectionLocalizacaoEspecifica);
                        TextCellLocalizacaoEspecifica.Tapped -= TextCellLocalizacaoEspecifica_Tapped;
                        TextCellLocalizacaoEspecifica.Tapped += TextCellLocalizacaoEspecifica_Tapped;
                        AtividadeLancamento.Localizacoesespecifica.OnAdd -= LocalizacoesEspecifica_OnAdd;
                        AtividadeLancamento.Localizacoesespecifica.OnAdd += LocalizacoesEspecifica_OnAdd;
                    }
                    break;
                case ETableSection.LocalizacaoDestino:
                    // Destination location sections are shown even for planning entries, unlike
                    // the origin ones.
                    if (TextCellLocalizacaoDestino == null)
                    {
                        TextCellLocalizacaoDestino = new ExtendedTextCell();
                        // Uses a dotted path, so the text comes from the Localizacao property of
                        // the nested AtividadeLancamentoLocalizacao object rather than from a
                        // display-text property.
                        TextCellLocalizacaoDestino.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao)}.{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao.Localizacao)}");

                        TableSectionLocalizacaoDestino = new TableSection(AppResources.TitleLocalizacaoDestino)
                        {
                            TextCellLocalizacaoDestino
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoDestino), TableSectionLocalizacaoDestino);
                        // Adds a context action to the destination cell, labelled with the
                        // localized clear text.
                        var limparLocalizacaoDestino = new MenuItem
                        {
                            Text = AppResources.Limpar
                        };
                        // The path "." binds the command parameter to the cell's binding context
                        // itself rather than to one of its properties.
                        limparLocalizacaoDestino.SetBinding(MenuItem.CommandParameterProperty, ".");
                        limparLocalizacaoDestino.Clicked += (sender, f) =>
                        {
                            var menuItem = (MenuItem)sender;
                        };
                        // The menu item is added inside the null check, so the cell never gets a
                        // second copy of it.
                        TextCellLocalizacaoDestino.ContextActions.Add(limparLocalizacaoDestino);
                        TextCellLocalizacaoDestino.Tapped -= TextCellLocalizacaoDestino_Tapped;
                        TextCellLocalizacaoDestino.Tapped += TextCellLocalizacaoDestino_Tapped;
                    }
                    break;
                case ETableSection.LocalizacaoSubDestino:
                    // The destination sub-location reads LocalizacaoSub from the same nested
                    // object as the destination location.
                    if (TextCellLocalizacaoSubDestino == null)
                    {
                        TextCellLocalizacaoSubDestino = new ExtendedTextCell();
                        TextCellLocalizacaoSubDestino.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao)}.{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoSub)}");

                        // Untitled so it groups visually under the destination location section.
                        TableSectionLocalizacaoSubDestino = new TableSection()
                        {
                            TextCellLocalizacaoSubDestino
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoSubDestino), TableSectionLocalizacaoSubDestino);
                        TextCellLocalizacaoSubDestino.Tapped -= TextCellLocalizacaoSubDestino_Tapped;
                        TextCellLocalizacaoSubDestino.Tapped += TextCellLocalizacaoSubDestino_Tapped;
                    }
                    break;
                case ETableSection.LocalizacaoEspecificaDestino:
                    // The specific destination location reads LocalizacaoEspecifica from the same
                    // nested object, completing the three destination levels.
                    if (TextCellLocalizacaoEspecificaDestino == null)
                    {
                        TextCellLocalizacaoEspecificaDestino = new ExtendedTextCell();
                        TextCellLocalizacaoEspecificaDestino.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao)}.{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoEspecifica)}");

                        TableSectionLocalizacaoEspecificaDestino = new TableSection()
                        {
                            TextCellLocalizacaoEspecificaDestino
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.LocalizacaoEspecificaDestino), TableSectionLocalizacaoEspecificaDestino);
                        TextCellLocalizacaoEspecificaDestino.Tapped -= TextCellLocalizacaoEspecificaDestino_Tapped;
                        TextCellLocalizacaoEspecificaDestino.Tapped += TextCellLocalizacaoEspecificaDestino_Tapped;
                    }
                    break;

                case ETableSection.CicloProdutivo:
                    // Showing the production cycle also shows the stage section, because both read
                    // from the same nested location object.
                    if (TextCellCicloProdutivo == null)
                    {
                        TextCellCicloProdutivo = new ExtendedTextCell();
                        // The cycle text is read through AtividadeLancamentoLocalizacao, like the
                        // destination location cells.
                        TextCellCicloProdutivo.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao)}.{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao.CicloProdutivo)}");

                        TableSectionCicloProdutivo = new TableSection(AppResources.TitleCicloProdutivoOrigem)
                        {
                            TextCellCicloProdutivo
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.CicloProdutivo), TableSectionCicloProdutivo);
                        // Only when aux is true does the cycle cell get its tap handler; with aux
                        // false it is inserted without one. The stage section is shown in both
                        // branches.
                        if (aux)
                        {
                            TextCellCicloProdutivo.Tapped -= TextCellCicloProdutivo_Tapped;
                            TextCellCicloProdutivo.Tapped += TextCellCicloProdutivo_Tapped;
                            // This recursive call reaches the Estagio case, whose own null check
                            // means an already-shown stage section is not duplicated.
                            await ShowAsync(ETableSection.Estagio);
                        }
                        else
                            await ShowAsync(ETableSection.Estagio);
                    }
                    break;
                case ETableSection.Estagio:
                    // Stage is built once and can be reached directly or through the production
                    // cycle case.
                    if (TextCellEstagio == null)
                    {
                        TextCellEstagio = new ExtendedTextCell();
                        // The stage text is read from the nested location object, next to the
                        // production cycle.
                        TextCellEstagio.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao)}.{nameof(AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio)}");

                        TableSectionEstagio = new TableSection(AppResources.TitleEstagio)
                        {
                            TextCellEstagio
                        };


                        // The stage section goes to its own computed index, so it lands in the
                        // right spot whether it was shown directly or by the cycle case.
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Estagio), TableSectionEstagio);

                        TextCellEstagio.Tapped -= TextCellEstagio_Tapped;
                        TextCellEstagio.Tapped += TextCellEstagio_Tapped;
                    }
                    break;

                case ETableSection.Produto:
                    // Product section: bound to the product summary text and wired to the product
                    // collection's OnAdd.
                    if (TextCellProduto == null)
                    {
                        TextCellProduto = new ExtendedTextCell();
                        TextCellProduto.SetBinding(TextCell.TextProperty, $"{nameof(AtividadeLancamento.DisplayTextProduto)}");

                        TableSectionProduto = new TableSection(AppResources.TitleProduto)
                        {
                            TextCellProduto
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Produto), TableSectionProduto);

                        TextCellProduto.Tapped -= TextCellProduto_Tapped;
                        TextCellProduto.Tapped += TextCellProduto_Tapped;


                        // The OnAdd handler is re-registered with the remove-then-add pattern so
                        // product additions update the section once per event.
                        AtividadeLancamento.AtividadeLancamentoProdutos.OnAdd -= AtividadeLancamentoProdutos_OnAdd;
                        AtividadeLancamento.AtividadeLancamentoProdutos.OnAdd += AtividadeLancamentoProdutos_OnAdd;
                    }
                    break;

                case ETableSection.Lote:
                    // Batch section follows the same pattern, bound to the batch summary text and
                    // the batch collection.
                    if (TextCellLote == null)
                    {
                        TextCellLote = new ExtendedTextCell();
                        TextCellLote.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextLote));

                        TableSectionLote = new TableSection(AppResources.TitleLote)
                        {
                            TextCellLote
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Lote), TableSectionLote);
                        TextCellLote.Tapped -= TextCellLote_Tapped;
                        TextCellLote.Tapped += TextCellLote_Tapped;

                        // Lot additions raise AtividadeLancamentoLotes_OnAdd once, thanks to the
                        // preceding removal.
                        AtividadeLancamento.AtividadeLancamentoLotes.OnAdd -= AtividadeLancamentoLotes_OnAdd;
                        AtividadeLancamento.AtividadeLancamentoLotes.OnAdd += AtividadeLancamentoLotes_OnAdd;
                    }
                    break;

                case ETableSection.DescarteMotivo:
                    // Discard reason section: bound directly to DescarteMotivo and has no
                    // collection handler, only a tap handler.
                    if (TextCellDescarteMotivo == null)
                    {
                        TextCellDescarteMotivo = new ExtendedTextCell();
                        TextCellDescarteMotivo.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DescarteMotivo));

                        TableSectionDescarteMotivo = new TableSection(AppResources.TitleDescarteMotivo)
                        {
                            TextCellDescarteMotivo
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.DescarteMotivo), TableSectionDescarteMotivo);
                        TextCellDescarteMotivo.Tapped -= TextCellDescarteMotivo_Tapped;
                        TextCellDescarteMotivo.Tapped += TextCellDescarteMotivo_Tapped;
                    }
                    break;
                case ETableSection.Alvo:
                    // Target section: bound directly to Alvo, with a tap handler and no collection
                    // subscription.
                    if (TextCellAlvo == null)
                    {
                        TextCellAlvo = new ExtendedTextCell();
                        TextCellAlvo.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.Alvo));

                        TableSectionAlvo = new TableSection(AppResources.TitleAlvo)
                        {
                            TextCellAlvo
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Alvo), TableSectionAlvo);
                        TextCellAlvo.Tapped -= TextCellAlvo_Tapped;
                        TextCellAlvo.Tapped += TextCellAlvo_Tapped;
                    }
                    break;
                case ETableSection.Avaliacao:
                    // Evaluation section, bound to Avaliacao and titled with the target evaluation
                    // resource.
                    if (TextCellAvaliacao == null)
                    {
                        TextCellAvaliacao = new ExtendedTextCell();
                        TextCellAvaliacao.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.Avaliacao));

                        TableSectionAvaliacao = new TableSection(AppResources.TitleAlvoAvaliacao)
                        {
                            TextCellAvaliacao
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Avaliacao), TableSectionAvaliacao);
                        TextCellAvaliacao.Tapped -= TextCellAvaliacao_Tapped;
                        TextCellAvaliacao.Tapped += TextCellAvaliacao_Tapped;
                    }
                    break;
                case ETableSection.Requisicoes:
                    // Requisition section: bound to the requisition summary text and subscribed to
                    // the Requisicoes collection.
                    if (TextCellRequisicao == null)
                    {
                        TextCellRequisicao = new ExtendedTextCell();
                        TextCellRequisicao.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.DisplayTextRequisicao));

                        TableSectionRequisicao = new TableSection(AppResources.TitleRequisicao)
                        {
                            TextCellRequisicao
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Requisicoes), TableSectionRequisicao);
                        TextCellRequisicao.Tapped -= TextCellRequisicao_Tapped;
                        TextCellRequisicao.Tapped += TextCellRequisicao_Tapped;
                        // Requisicaos_OnAdd is registered once so each added requisition triggers
                        // a single update.
                        AtividadeLancamento.Requisicoes.OnAdd -= Requisicaos_OnAdd;
                        AtividadeLancamento.Requisicoes.OnAdd += Requisicaos_OnAdd;
                    }
                    break;
                case ETableSection.Observacao:
                    if (TextCellObservacao == null)
                    {
                        // An EntryCell lets the note be typed inline instead of being picked from
                        // a list, so no tap handler is attached. A transparent label color hides
                        // the cell's label text.
                        TextCellObservacao = new EntryCell()
                        {
                            LabelColor = Color.Transparent
                        };
                        // EntryCell.TextProperty binds two-way by default, so text typed here
                        // flows back into Observacao.
                        TextCellObservacao.SetBinding(EntryCell.TextProperty, nameof(AtividadeLancamento.Observacao));

                        TableSectionObservacao = new TableSection(AppResources.TitleObservacao)
                        {
                            TextCellObservacao
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.Observacao), TableSectionObservacao);
                    }
                    break;

                case ETableSection.NovaEmpresa:
                    // New-company section, bound to NovaEmpresaDescricao and opened through its
                    // tap handler.
                    if (TextCellNovaEmpresa == null)
                    {
                        TextCellNovaEmpresa = new ExtendedTextCell();
                        TextCellNovaEmpresa.SetBinding(TextCell.TextProperty, nameof(AtividadeLancamento.NovaEmpresaDescricao));

                        TableSectionNovaEmpresa = new TableSection(AppResources.TitleNovaEmpresa)
                        {
                            TextCellNovaEmpresa
                        };
                        await TableAddSectionAt(GetIndextableForSection(ETableSection.NovaEmpresa), TableSectionNovaEmpresa);
                        TextCellNovaEmpresa.Tapped -= TextCellNovaEmpresa_Tapped;
                        TextCellNovaEmpresa.Tapped += TextCellNovaEmpresa_Tapped;
                    }
                    break;

                // Atividade is a valid value that needs no extra section here, so it is accepted
                // without changes.
                case ETableSection.Atividade:
                    break;
                default:
                    // Any value not listed above raises ArgumentOutOfRangeException carrying the
                    // bad value.
                    throw new ArgumentOutOfRangeException(nameof(e), e, null);
            }
        }
    }
}
