/*
 * Decides which table sections of the activity-entry page are shown or hidden after one section
 * changes, and loads the data those sections need. UpdateScreenPropsEvent switches on the changed
 * section. Most cases just show that section, and the location, cycle and target cases also show
 * or hide the dependent child section depending on whether a lookup for it returns rows. The
 * activity case does the most work: it loads the activity, fills default machines, staff and input
 * products, rebuilds the custom column sections, gives the entry its key and then walks the
 * remaining sections in a fixed order. Except for the early return in the activity case, every
 * path ends by refreshing the entry's display text and calling SaveAtividadeAsync(true).
 */
using AutoMapper;
using DLToolkit.Forms.Controls;
using FFImageLoading;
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
using FENLEVIA.App.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AtividadeLancamento = FENLEVIA.App.Utilities.Helpers.AtividadeLancamento;
using AtividadeLancamentoViewModel = FENLEVIA.App.Models.ViewModel.AtividadeLancamentoViewModel;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        #region Events 

        /// <summary>
        /// Call the methods to get the info of the objects, refresh the UI and update the model prop
        /// </summary>
        /// <param name="e">The corresponding table section</param>
        /// <param name="auxChangedAtividade">Whether the activity has just been changed</param>
        /// <returns></returns>
        private async Task UpdateScreenPropsEvent(ETableSection e, bool auxChangedAtividade = false)
        {
            // Any exception thrown inside the switch is logged and swallowed. This includes the
            // ArgumentOutOfRangeException from the default case. Execution then still reaches the
            // display text update and the save at the end of the method.
            try
            {
                switch (e)
                {
                    case ETableSection.Atividade:

                        // The activity section is shown first, before anything is loaded. It
                        // therefore stays visible even when a later step stops this branch early.
                        await ShowAsync(ETableSection.Atividade);

                        // The activity is fetched again by IdAtividade when the entry has none, or
                        // holds a placeholder whose Id is 0. An activity already loaded with a
                        // real Id is reused as is.
                        if (AtividadeLancamento.Atividade == null || AtividadeLancamento.Atividade.Id == 0)
                        {
                            Atividade atividade = await _atividadeService.GetByIdAsync(AtividadeLancamento.IdAtividade);

                            // If the lookup finds nothing, this break leaves the switch, not just
                            // the if. The rest of the activity branch is skipped, but the display
                            // text update and the save after the switch still run.
                            if(atividade == null)
                                break;

                            // The property is set to null and then to the loaded object, so it
                            // passes through null before taking the new activity.
                            AtividadeLancamento.Atividade = null;
                            AtividadeLancamento.Atividade = atividade;
                        }

                        // The page title and the app-wide title both take the activity's
                        // description.
                        Title = AtividadeLancamento.Atividade.Descricao;
                        App.SetTitle(AtividadeLancamento.Atividade.Descricao);

                        // A standard activity other than Normal must be configured to take lots.
                        // If it is not, the user is warned and the method returns at once. Unlike
                        // the break above, this return skips the display text update and the save
                        // at the end.
                        if(AtividadeLancamento.Atividade.AtividadePadrao != AtividadePadrao.Normal && !AtividadeLancamento.Atividade.InformarLotes)
                        {
                            await DisplayAlert(AppResources.Atencao, AppResources.MessageAtividadePadraoENaoConfiguradoInformarLote, AppResources.Ok);
                            return;
                        }

                        // Defaults are loaded only when the activity has just changed, when this
                        // is a new entry (one started from a scanned label too), or when a planned
                        // entry has no details yet. Editing an existing entry keeps the staff,
                        // machines and products already stored.
                        if (auxChangedAtividade || !_editing || _fromScanner ||
                            (AtividadeLancamento.Planejamento && !AtividadeLancamento.PlanejamentoHasDetails))
                        {
                            // Both default links are read by the activity Id. The machine list or
                            // the staff list is only rebuilt when its own query returns at least
                            // one link. Otherwise that list on the entry is left untouched.
                            IEnumerable < AtividadeMefDTO > atividadeMefDto =
                                await _atividadeMefService.GetAllByAtividadeAsync(AtividadeLancamento.Atividade.Id);

                            IEnumerable <AtividadeFuncionarioDTO > atividadeFuncionarioDto =
                                await _atividadeFuncionarioService.GetAllByAtividadeAsync(AtividadeLancamento.Atividade.Id);
                            
                            if (atividadeMefDto.Any())
                            {
                                // The full machine list is read once. It is used to append every
                                // machine that is not a default of this activity.
                                IEnumerable < Mef > allMefs = await _mefService.GetAllAsync();

                                ExtendedList < AtividadeLancamentoMefViewModel > mefs = new ExtendedList < AtividadeLancamentoMefViewModel >();

                                foreach (AtividadeMefDTO am in atividadeMefDto)
                                {
                                    // Each default link becomes a selected row flagged
                                    // AtividadeDefault, and its machine is loaded by its own Id.
                                    // Rows keep the order in which the links came back.
                                    mefs.Add (new AtividadeLancamentoMefViewModel
                                                                  {
                                                                      AtividadeDefault = true,
                                                                      IsSelected = true,
                                                                      Mef = await _mefService.GetByIdAsync(am.IdMef)
                                                                  });
                                }
                                
                                // Machines already present as defaults are filtered out by Id, and
                                // the rest are appended unselected. For example, with default link
                                // {3} and all machines {1, 2, 3}, the list becomes 3 (selected,
                                // default), then 1 and 2 (unselected).
                                foreach (Mef item in allMefs.Where(i => mefs.All(j => j.Mef.Id != i.Id)))
                                {
                                    mefs.Add(new AtividadeLancamentoMefViewModel
                                    {
                                        AtividadeDefault = false,
                                        IsSelected = false,
                                        Mef = item
                                    });
                                }

                                // The finished list replaces the entry's machine rows through the
                                // UpdateLancamentoAtividadeProperty overload, which is chosen by
                                // the list's element type.
                                UpdateLancamentoAtividadeProperty(mefs);
                            }

                            if (atividadeFuncionarioDto.Any())
                            {
                                // This repeats the machine logic for staff. Default staff come
                                // first, selected and flagged, and every other employee follows
                                // unselected.
                                IEnumerable <Funcionario> allFuncionarios = await _funcionarioService.GetAllAsync();

                                ExtendedList < AtividadeLancamentoFuncionarioViewModel > funcionarios = new ExtendedList < AtividadeLancamentoFuncionarioViewModel >();

                                foreach (AtividadeFuncionarioDTO af in atividadeFuncionarioDto)
                                {
                                    funcionarios.Add (new AtividadeLancamentoFuncionarioViewModel
                                                                          {
                                                                              AtividadeDefault = true,
                                                                              IsSelected = true,
                                                                              Funcionario = await _funcionarioService.GetByIdAsync(af.IdFuncionario)
                                                                          });
                                }
                                
                                // Employees already added as defaults are excluded by Id, so each
                                // employee appears once in the combined list.
                                foreach (Funcionario item in allFuncionarios.Where(i => funcionarios.All(j => j.Funcionario.Id != i.Id)))
                                {
                                    funcionarios.Add(new AtividadeLancamentoFuncionarioViewModel
                                    {
                                        AtividadeDefault = false,
                                        IsSelected = false,
                                        Funcionario = item
                                    });
                                }

                                // The staff list is handed to the overload of
                                // UpdateLancamentoAtividadeProperty that takes staff rows.
                                UpdateLancamentoAtividadeProperty(funcionarios);
                            }

                            // An input product is added only when the activity has one with a
                            // positive Id. A null or zero IdInsumo skips the whole product block.
                            if(AtividadeLancamento.Atividade.IdInsumo.HasValue && AtividadeLancamento.Atividade.IdInsumo > 0)
                            {
                                Produto insumo = await _produtoService.GetByIdAsync(AtividadeLancamento.Atividade.IdInsumo.Value);

                                // The sign depends on the activity type: +1 when the activity adds
                                // to the input's stock, otherwise -1. The same value is used as
                                // quantity, factor and original quantity of the input row.
                                int? toAdd = AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo ? 1 : -1;

                                // The input row is appended to whatever product rows the entry
                                // already holds. It is marked as its own main product through
                                // IdProdutoPrincipal.
                                AtividadeLancamento.AtividadeLancamentoProdutos.Add (new AtividadeLancamentoProdutoViewModel
                                                                                                        {
                                                                                                            IsSelected = true,
                                                                                                            Quantidade = toAdd.Value,
                                                                                                            Fator = toAdd.Value,
                                                                                                            QuantidadeOriginal = toAdd.Value,
                                                                                                            Produto = insumo,
                                                                                                            IdProdutoPrincipal = insumo.Id
                                                                                                        });

                                // Only stock-increasing activities also pull in the products that
                                // make up the input.
                                if (AtividadeLancamento.Atividade.Tipo == TipoAtividade.AcresceEstoqueDoInsumo)
                                {
                                    // The component list is looked up for the input product and
                                    // the activity's standard type.
                                    IEnumerable<ProdutoPorAtividadeDTO> produtoPorAtividadeDto =
                                        await _produtoPorAtividadeService.GetProdutoByAtividade(insumo.Id, AtividadeLancamento.Atividade.AtividadePadrao );

                                    // Rows whose product is the main product itself are skipped,
                                    // so the input is not added twice. Each remaining component is
                                    // loaded by Id and added selected with its configured quantity
                                    // and factor -1. For example, an input with one component of
                                    // quantity 2 gives rows (input, 1, +1) and (component, 2, -1).
                                    foreach (ProdutoPorAtividadeDTO pa in produtoPorAtividadeDto.Where(i => i.IdProduto != i.IdProdutoPrincipal))
                                    {
                                        Produto p = await _produtoService.GetByIdAsync(pa.IdProduto);

                                        AtividadeLancamento.AtividadeLancamentoProdutos.Add(new AtividadeLancamentoProdutoViewModel
                                        {
                                            IsSelected = true,
                                            Quantidade = pa.Quantidade,
                                            Fator = -1,
                                            QuantidadeOriginal = pa.Quantidade,
                                            Produto = p,
                                            IdProdutoCompoe = p.Id,
                                            IdProdutoPrincipal = insumo.Id
                                        });
                                    }
                                }
                            }
                        }

                        // Failures while building custom columns are logged here and do not end
                        // the activity branch. The sections after this block are still shown.
                        try
                        {
                            // The custom columns configured for this activity are read by its Id.
                            IEnumerable<ColunasPersonalizadas> colunas = await _colunasPersonalizadasService.GetAllByIdAtividadeAsync(AtividadeLancamento.Atividade.Id);

                            // The custom column list is rebuilt from scratch every time the
                            // activity section runs, after the sections of the last list are taken
                            // out of the table.
                            ColunasPersonalizadasTableSections?.ForEach(i => Table.Root.Remove(i.Section));
                            ColunasPersonalizadasTableSections = new ExtendedList<ColunaPersonalizadaAtividadeAux>();

                            // One custom column section is created for each configured column, in
                            // the order the query returns them.
                            foreach (ColunasPersonalizadas i in colunas)
                            {
                                // null is passed when the entry has no stored value for this
                                // column, so the column starts empty.
                                string valor = null;

                                //If the parameter is an update

                                if (AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas.Any(j => j.IdColuna == i.IdColuna && !string.IsNullOrEmpty(j.Valor)))
                                {
                                    // The first stored row for the same column that has a
                                    // non-empty value supplies the initial value. Rows with empty
                                    // values are ignored, even when they are the only match.
                                    valor = AtividadeLancamento.AtividadeLancamentoColunasPersonalizadas.First(j => j.IdColuna == i.IdColuna && !string.IsNullOrEmpty(j.Valor)).Valor;
                                }

                                await CreateColunaPersonalizada(i, valor);
                            }
                        }
                        catch (Exception exC)
                        {
                            LogCrash(exC, MethodBase.GetCurrentMethod().Name);
                        }

                        // A new entry gets its key once it has an activity: the one it keeps as draft,
                        // for its photos and when saved.
                        if (string.IsNullOrEmpty(AtividadeLancamento.Id))
                            AtividadeLancamento.Id = Guid.NewGuid().ToString();

                        // This is called only after the key above is set, so it always receives a
                        // non-empty Id.
                        await UpdateCurrentLancamentoAtividadeId(AtividadeLancamento.Id);

                        // After the key is set, the date, staff and machine sections are always
                        // shown, in that order.
                        await ShowAsync(ETableSection.Data);

                        await ShowAsync(ETableSection.Funcionario);

                        await ShowAsync(ETableSection.Mef);

                        // The lot-related sections depend on the activity's lot flag. Origin
                        // sub-location and specific-location sections are only shown when the
                        // entry already holds selections for them.
                        if (AtividadeLancamento.Atividade.InformarLotes)
                        {
                            await ShowAsync(ETableSection.LocalizacaoOrigem);

                            // if localization config is any, then we force the update for loading the listview data
                            if (AtividadeLancamento.Localizacoes.Any())
                            {
                                await UpdateScreenAsync(ETableSection.LocalizacaoOrigem);
                                // When origin locations are already chosen, the origin section is
                                // refreshed first and then the lots of those locations are loaded.
                                await LoadLotesByLocalizacao(true);
                            }

                            if (AtividadeLancamento.Localizacoessub.Any())
                            {
                                await ShowAsync(ETableSection.LocalizacaoSubOrigem);
                                await UpdateScreenAsync(ETableSection.LocalizacaoSubOrigem);
                            }

                            if (AtividadeLancamento.Localizacoesespecifica.Any())
                            {
                                await ShowAsync(ETableSection.LocalizacaoEspecificaOrigem);
                                await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaOrigem);
                            }

                            await ShowAsync(ETableSection.Lote);

                            // The lot section is refreshed only when the entry already has lots.
                            // An empty lot list just leaves the section shown.
                            if (AtividadeLancamento.AtividadeLancamentoLotes.Any())
                            {
                                await UpdateScreenAsync(ETableSection.Lote);
                            }
                        }
                        else
                        {
                            // Activities that take no lots hide the origin location section and
                            // the lot section.
                            await HideAsync(ETableSection.LocalizacaoOrigem);
                            await HideAsync(ETableSection.Lote);
                        }

                        // The destination sections depend on the activity's location flag. The
                        // sub-location and specific-location parts are refreshed only when the
                        // entry already holds those Ids.
                        if (AtividadeLancamento.Atividade.InformarLocalizacao)
                        {
                            await ShowAsync(ETableSection.LocalizacaoDestino);

                            if (AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub != null)
                            {
                                // updating the LocalizacaoSubs pickers
                                await ShowAsync(ETableSection.LocalizacaoDestino);

                                await UpdateScreenAsync(ETableSection.LocalizacaoDestino);
                            }

                            // updating the LocalizacaoEspecifica  picker
                            if (AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoEspecifica != null)
                            {
                                await ShowAsync(ETableSection.LocalizacaoEspecificaDestino);

                                await UpdateScreenAsync(ETableSection.LocalizacaoEspecificaDestino);
                            }
                        }
                        else
                        {
                            await HideAsync(ETableSection.LocalizacaoDestino);
                        }

                        // The product section is always shown. Products are reloaded only when the
                        // entry carries an input Id. The first argument is true when there are no
                        // original product rows, and the second is true when not in _edicao mode.
                        await ShowAsync(ETableSection.Produto);
                        if (AtividadeLancamento.IdInsumo != null)
                            await LoadprodutosAsync(!AtividadeLancamento.AtividadeLancamentoProdutosOriginal.Any(), !_edicao);

                        // The discard reason section is visible only for the Descarte standard
                        // activity and is hidden for every other type.
                        if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Descarte)
                        {
                            await ShowAsync(ETableSection.DescarteMotivo);
                        }
                        else
                        {
                            await HideAsync(ETableSection.DescarteMotivo);
                        }

                        if (AtividadeLancamento.Atividade.InformarAlvo)
                        {
                            await ShowAsync(ETableSection.Alvo);

                             // With a target already chosen, the evaluation section follows
                             // whether that target has any evaluations. With no target, the
                             // evaluation section is left as it was.
                             if (AtividadeLancamento.IdAlvo != null)
                             {
                                 if ((await _alvoAvaliacaoService.GetAllByIdAlvoAsync(AtividadeLancamento.IdAlvo.Value)).Any())
                                 {
                                     await ShowAsync(ETableSection.Avaliacao);
                                 }
                                 else
                                 {
                                     await HideAsync(ETableSection.Avaliacao);
                                 }
                             }
                        }
                        else
                        {
                             await HideAsync(ETableSection.Alvo);
                        }

                        // The requisitions section is only ever shown here. It is not hidden when
                        // the flag is off.
                        if(AtividadeLancamento.Atividade.InformarRequisicao)
                        {
                            await ShowAsync(ETableSection.Requisicoes);
                        }

                        await ShowAsync(ETableSection.Observacao);

                        // The new company section is shown only for the AlteracaoDeEmpresa
                        // standard activity and is not hidden for other types.
                        if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.AlteracaoDeEmpresa)
                        {
                            await ShowAsync(ETableSection.NovaEmpresa);
                        }

                        // For Normal and AlteracaoEstagio activities the lot section is refreshed
                        // at the end, after all the other sections have been set up.
                        if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Normal || 
                            AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.AlteracaoEstagio)
                        {
                            await UpdateScreenAsync(ETableSection.Lote);
                        }

                        if (!AtividadeLancamento.Planejamento && !AtividadeLancamento.LancamentoPlanejamento)
                        {
                            // AtualizarHoraFinal returns true, so the timer repeats every second
                            // for as long as the app runs. While the start date is today and the
                            // user has not entered an end time, the end time follows the clock. It
                            // is written to both the picker and the model. The timer is started
                            // only for entries that are neither planning nor planned.
                            Device.StartTimer(TimeSpan.FromSeconds(1), AtualizarHoraFinal);
                        }

                        // This flag is cleared only when the activity branch runs to its end. The
                        // early break, the early return or an exception leave it unchanged.
                        _firstAtividade = false;
                        break;

                    case ETableSection.Data:
                        await ShowAsync(ETableSection.Data);
                        break;

                    case ETableSection.Funcionario:
                        await ShowAsync(ETableSection.Funcionario);
                        break;

                    case ETableSection.Mef:
                        await ShowAsync(ETableSection.Mef);
                        break;

                    // Every chosen origin location takes part. Their Ids are joined with commas,
                    // for example Ids 4 and 9 give "4,9". The sub-location section is shown only
                    // if at least one sub-location exists under them.
                    case ETableSection.LocalizacaoOrigem:
                        await ShowAsync(ETableSection.LocalizacaoOrigem);
                        IEnumerable<LocalizacaoSub> localizacoesSubs = await
                            _localizacaoSubService.GetFullByLocalizacaoAsync(
                                string.Join(",", AtividadeLancamento.Localizacoes.Select(i => i.Id)));

                        if (localizacoesSubs.Any())
                        {
                            await ShowAsync(ETableSection.LocalizacaoSubOrigem);
                        }
                        else
                        {
                            await HideAsync(ETableSection.LocalizacaoSubOrigem);
                        }
                        break;

                    // This works the same way one level down. The chosen sub-location Ids are
                    // joined with commas, and the specific-location section is shown only when
                    // some specific location exists under them.
                    case ETableSection.LocalizacaoSubOrigem:
                        await ShowAsync(ETableSection.LocalizacaoSubOrigem);
                        IEnumerable<LocalizacaoEspecifica> locEspecifica = await _localizacaoEspecificaService.GetFullByLocalizacaoSubAsync(
                                string.Join(",", AtividadeLancamento.Localizacoessub.Select(i => i.Id)));

                        if (locEspecifica.Any())
                        {
                            await ShowAsync(ETableSection.LocalizacaoEspecificaOrigem);
                        }
                        else
                        {
                            await HideAsync(ETableSection.LocalizacaoEspecificaOrigem);
                        }
                        break;

                    case ETableSection.LocalizacaoEspecificaOrigem:
                        await ShowAsync(ETableSection.LocalizacaoEspecificaOrigem);
                        break;

                    // The destination has a single location. Its sub-locations decide whether the
                    // sub-location section appears. The specific-location section is only
                    // reconsidered when a sub-location is already chosen. When there are no
                    // sub-locations, only the sub-location section is hidden.
                    case ETableSection.LocalizacaoDestino:
                        await ShowAsync(ETableSection.LocalizacaoDestino);

                        localizacoesSubs = await _localizacaoSubService.GetFullByLocalizacaoAsync(AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao);

                        if (localizacoesSubs.Any())
                        {
                            await ShowAsync(ETableSection.LocalizacaoSubDestino);

                            if (AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub != null)
                            {
                                // The nullable sub-location Id is cast to int. This line is only
                                // reached after the null check above.
                                locEspecifica = await _localizacaoEspecificaService.GetFullByLocalizacaoSubAsync((int)AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub);

                                if (locEspecifica.Any())
                                {
                                    await ShowAsync(ETableSection.LocalizacaoEspecificaDestino);
                                }
                                else
                                {
                                    await HideAsync(ETableSection.LocalizacaoEspecificaDestino);
                                }
                            }
                        }
                        else
                        {
                            await HideAsync(ETableSection.LocalizacaoSubDestino);
                        }
                        break;

                    case ETableSection.LocalizacaoSubDestino:
                        await ShowAsync(ETableSection.LocalizacaoSubDestino);
                        // The cast requires IdLocalizacaoSub to be set. If it is null, the cast
                        // throws InvalidOperationException, which the outer catch logs before the
                        // save still runs.
                        locEspecifica = await _localizacaoEspecificaService.GetFullByLocalizacaoSubAsync((int)AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub);

                        if (locEspecifica.Any())
                        {
                            await ShowAsync(ETableSection.LocalizacaoEspecificaDestino);
                        }
                        else
                        {
                            await HideAsync(ETableSection.LocalizacaoEspecificaDestino);
                        }
                        break;

                    case ETableSection.LocalizacaoEspecificaDestino:
                        await ShowAsync(ETableSection.LocalizacaoEspecificaDestino);
                        break;

                    case ETableSection.CicloProdutivo:
                        await ShowAsync(ETableSection.CicloProdutivo);
                        // The cycle Id is cast to int, so it must be set. The stage section is
                        // shown only when this cycle has stages.
                        IEnumerable<Estagio> estagios =
                            await _estagioService.GetAllByCicloProdutivoAsync((int)AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo);
                        if (estagios.Any())
                        {
                            await ShowAsync(ETableSection.Estagio);
                        }
                        else
                        {
                            await HideAsync(ETableSection.Estagio);
                        }
                        break;

                    case ETableSection.Estagio:
                        await ShowAsync(ETableSection.Estagio);
                        // Products are shown and reloaded only for stage change, Normal and
                        // seedling transplant activities. For all other types the product section
                        // is hidden.
                        if (AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.AlteracaoEstagio || AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Normal || AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.TransplanteDeMudas)
                        {
                            await ShowAsync(ETableSection.Produto);
                            await LoadprodutosAsync(!AtividadeLancamento.AtividadeLancamentoProdutosOriginal.Any(), !_edicao);
                        }
                        else
                        {
                            await HideAsync(ETableSection.Produto);
                        }
                        break;

                    case ETableSection.Produto:
                        await ShowAsync(ETableSection.Produto);
                        break;

                    case ETableSection.Lote:

                        await ShowAsync(ETableSection.Lote);

                        // After the lot section is shown, the productive cycle part of the screen
                        // is updated before the products.
                        await UpdateScreenCicloProdutivo();

                        await ShowAsync(ETableSection.Produto);

                        // The auto-fill runs only when the activity takes a destination location
                        // and at least one chosen lot carries a location.
                        if (AtividadeLancamento.Atividade?.InformarLocalizacao == true && AtividadeLancamento.AtividadeLancamentoLotes.Any(i => !string.IsNullOrEmpty(i.Lote.LocalizacaoId)))
                        {
                            //auto fill Localidade Destino target with the same Lote origin localization
                            var firstItem = AtividadeLancamento.AtividadeLancamentoLotes.First(i => !string.IsNullOrEmpty(i.Lote.LocalizacaoId));

                            // Location, sub-location and specific location are all copied, with
                            // their Ids, from the first lot that has a location. Lots after it do
                            // not affect the destination.
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao = firstItem.Lote.LocalizacaoId;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.Localizacao = firstItem.Lote.Localizacao;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub = firstItem.Lote.LocalizacaoSubId;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoSub = firstItem.Lote.LocalizacaoSub;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoEspecifica = firstItem.Lote.LocalizacaoEspecificaId;
                            AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoEspecifica = firstItem.Lote.LocalizacaoEspecifica;

                            // _editing is true only while the destination section is refreshed.
                            // Afterwards it is set to false, whatever value it held before.
                            _editing = true;

                            await UpdateScreenAsync(ETableSection.LocalizacaoDestino);

                            _editing = false;
                        }

                        // A lot with an empty description gets one built from the display
                        // settings. Lots that already have a description keep it.
                        foreach (AtividadeLancamentoLoteViewModel i in AtividadeLancamento.AtividadeLancamentoLotes.Where(i => string.IsNullOrEmpty(i.Lote.Descricao)))
                        {
                            i.Lote.Descricao = ConfigListaExibicao.GetLoteDescricaoBasedOnSettings(i.Lote);
                        }
                        // Products are always reloaded here with true as the first argument. The
                        // second argument is true only for a standard activity other than Normal
                        // that is neither a planning entry nor in _edicao mode.
                        await LoadprodutosAsync(true, AtividadeLancamento.Atividade.AtividadePadrao != AtividadePadrao.Normal && !AtividadeLancamento.Planejamento && !_edicao);
                        break;
                    case ETableSection.DescarteMotivo:
                        await ShowAsync(ETableSection.DescarteMotivo);
                        break;

                    case ETableSection.Alvo:
                        await ShowAsync(ETableSection.Alvo);

                        // IdAlvo is cast to int, so a target must be chosen before this case runs.
                        // The evaluation section then follows whether that target has evaluations.
                        if ((await _alvoAvaliacaoService.GetAllByIdAlvoAsync((int)AtividadeLancamento.IdAlvo)).Any())
                        {
                            await ShowAsync(ETableSection.Avaliacao);
                        }
                        else
                        {
                            await HideAsync(ETableSection.Avaliacao);
                        }
                        break;

                    case ETableSection.Avaliacao:
                        await ShowAsync(ETableSection.Avaliacao);
                        break;

                    case ETableSection.Requisicoes:
                        await ShowAsync(ETableSection.Requisicoes);
                        break;

                    case ETableSection.Observacao:
                        await ShowAsync(ETableSection.Observacao);
                        break;

                    case ETableSection.NovaEmpresa:
                        await ShowAsync(ETableSection.NovaEmpresa);
                        break;

                    // An unknown section throws here. The outer catch logs it, and the method
                    // still goes on to refresh and save.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(e), e, null);
                }
            }
            catch (Exception ex)
            {
                // The crash is logged under this method's name. Control then falls through to the
                // refresh and save below, as it does when no exception occurs.
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
            }

            // The full name calls the static method on the helper type, because the bare name here
            // refers to the page's entry member. The entry itself is passed so its display text is
            // rebuilt from the current values.
            FENLEVIA.App.Utilities.Helpers.AtividadeLancamento.UpdateDisplayText(AtividadeLancamento);

            // The entry is saved after every section update that reaches this point. That includes
            // updates whose switch was cut short by the break or by a logged exception.
            await SaveAtividadeAsync(true);

        }
        #endregion

    }

}
