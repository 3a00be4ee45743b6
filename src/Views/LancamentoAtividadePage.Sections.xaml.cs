/*
 * Builds and tears down the sections of the activity entry form and keeps the entry's child lists
 * in step with them. The reload methods fetch reference data from the services and merge it with
 * the rows already on AtividadeLancamento: a known id keeps its row, a new id gets a fresh row,
 * and a vanished id is dropped. The merged list then goes through the
 * UpdateLancamentoAtividadeProperty overloads, which refill the entry's own list objects.
 * HideAsync runs the other way: it resets a section's data, removes the section from Table.Root,
 * and hides the sections that depend on it. CreateColunaPersonalizada adds one section for a
 * custom column, and UpdateScreenAsync hands a changed section to UpdateScreenPropsEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Transformations;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        /// <summary>
        /// Merges every MEF from the service with the entry's MEF rows and keeps the service's
        /// order. For example, if the entry has rows for ids 3 and 9 and the service returns 3 and
        /// 5, the result is the existing row 3 with its Mef refreshed, then a new row for 5. Row 9
        /// is dropped.
        /// </summary>
        private async Task ReloadMefs()
        {
            var mefs = await _mefService.GetAllAsync();
            var atividadeLancamentoMefs = new List<AtividadeLancamentoMefViewModel>();
            var extendedList = new ExtendedList<AtividadeLancamentoMefViewModel>();

            // If the entry has no rows, the loop below gives the same result as the merge would:
            // one new row per MEF.
            if (AtividadeLancamento.AtividadeLancamentoMefs.Any())
            {
                // Copies the current rows into a separate list, so the matching below works on a
                // fixed list and not on the list that UpdateLancamentoAtividadeProperty clears at
                // the end.
                foreach (var item in AtividadeLancamento.AtividadeLancamentoMefs)
                {
                    atividadeLancamentoMefs.Add(item);
                }

                foreach (var m in mefs)
                {
                    // If two rows share an IdMef, First keeps only the earlier one and the other
                    // is lost from the rebuilt list.
                    if (atividadeLancamentoMefs.Any(i => i.IdMef == m.Id))
                    {
                        var existingItem = atividadeLancamentoMefs.First(i => i.IdMef == m.Id);
                        // The existing row keeps its own values and only gets the freshly loaded
                        // Mef object, so its display data matches the service.
                        existingItem.Mef = m;
                        extendedList.Add(existingItem);
                    }
                    else
                    {
                        extendedList.Add(new AtividadeLancamentoMefViewModel
                        {
                            IdAtividadeLancamento = AtividadeLancamento.Id,
                            Mef = m
                        });
                    }
                }
            }
            else
            {
                foreach (var m in mefs)
                {
                    extendedList.Add(new AtividadeLancamentoMefViewModel
                    {
                        IdAtividadeLancamento = AtividadeLancamento.Id,
                        Mef = m
                    });
                }
            }

            // Clears the entry's MEF list and refills it, which removes the MEFs that the service
            // no longer returned.
            UpdateLancamentoAtividadeProperty(extendedList);
        }

        /// <summary>
        /// Runs the same merge as ReloadMefs for employees, keyed on IdFuncionario. Matched rows
        /// keep their values and get the current Funcionario, unmatched employees get new rows tied
        /// to the entry's Id, and rows for employees the service no longer returns are dropped.
        /// </summary>
        private async Task ReloadFuncionarios()
        {
            var funcionarios = await _funcionarioService.GetAllAsync();
            var atividadeLancamentoFuncionarios = new List<AtividadeLancamentoFuncionarioViewModel>();
            var extendedList = new ExtendedList<AtividadeLancamentoFuncionarioViewModel>();

            // With no existing rows, every employee becomes a new row in the service's order.
            if (AtividadeLancamento.AtividadeLancamentoFuncionarios.Any())
            {
                foreach (var item in AtividadeLancamento.AtividadeLancamentoFuncionarios)
                {
                    atividadeLancamentoFuncionarios.Add(item);
                }

                foreach (var f in funcionarios)
                {
                    if (atividadeLancamentoFuncionarios.Any(i => i.IdFuncionario == f.Id))
                    {
                        // When several rows share one employee id, only the first one survives the
                        // rebuild.
                        var existingItem = atividadeLancamentoFuncionarios.First(i => i.IdFuncionario == f.Id);
                        existingItem.Funcionario = f;
                        extendedList.Add(existingItem);
                    }
                    else
                    {

                        extendedList.Add(new AtividadeLancamentoFuncionarioViewModel
                        {
                            IdAtividadeLancamento = AtividadeLancamento.Id,
                            Funcionario = f
                        });
                    }
                }
            }
            else
            {
                foreach (var f in funcionarios)
                {
                    extendedList.Add(new AtividadeLancamentoFuncionarioViewModel
                    {
                        IdAtividadeLancamento = AtividadeLancamento.Id,
                        Funcionario =  f
                    });
                }
            }

            // Puts the rebuilt employee rows in place of the old ones on the same list object.
            UpdateLancamentoAtividadeProperty(extendedList);
        }

        /// <summary>
        /// Loads the lots of the company at the chosen origin locations (all its lots when none is
        /// chosen) that the activity may act on, or the lots not yet planted for a planting. A lot
        /// already on the entry keeps its row and values; a new lot gets a row selected as
        /// selecionarLotes says. Lots no longer found are dropped.
        /// </summary>
        private async Task LoadLotesByLocalizacao(bool selecionarLotes)
        {
            // Passes the selected origin, sub-origin and specific location ids as comma-separated
            // strings. The third argument is true only when the activity's standard type is
            // planting.
            var lotes = await _loteService.GetFullByLocalizacaoAsync(Convert.ToInt32(_authService.EmpresaId),
                true,
                AtividadeLancamento.Atividade.AtividadePadrao == AtividadePadrao.Plantio,
                string.Join(",", AtividadeLancamento.Localizacoes.Select(i => i.Id)),
                string.Join(",", AtividadeLancamento.Localizacoessub.Select(i => i.Id)),
                string.Join(",", AtividadeLancamento.Localizacoesespecifica.Select(i => i.Id)));

            var extendedList = new ExtendedList<AtividadeLancamentoLoteViewModel>();

            foreach (var lote in lotes)
            {
                // Matches an existing row by lot id. Unlike the MEF and employee reloads, a
                // matched row is reused as it is, and its Lote is not replaced with the freshly
                // loaded one.
                var existingItem = AtividadeLancamento.AtividadeLancamentoLotes.FirstOrDefault(i => i.IdLote == lote.Id);

                // A new row starts with the lot's full Quantidade as its quantity, and it is
                // selected or not according to selecionarLotes.
                extendedList.Add(existingItem ?? new AtividadeLancamentoLoteViewModel
                {
                    IdAtividadeLancamento = AtividadeLancamento.Id,
                    Lote = lote,
                    IsSelected = selecionarLotes,
                    QuantidadeLote = lote.Quantidade
                });
            }

            // Only lots returned by the query go into the new list, so rows for lots outside the
            // chosen locations disappear from the entry.
            UpdateLancamentoAtividadeProperty(extendedList);
        }

        #region UpdateLancamentoAtividadeProperty

        // Each overload puts the given rows in place of the matching list of the entry. The list
        // object itself is kept, so the OnAdd handlers that the sections subscribed stay attached;
        // AddRange raises OnAdd once, and that handler refreshes the section.

        private void UpdateLancamentoAtividadeProperty(ExtendedList<AtividadeLancamentoFuncionarioViewModel> funcionarios)
        {
            // Clear runs before AddRange so that the list ends up holding exactly the given rows.
            // Calling AddRange alone would append them to the old ones.
            AtividadeLancamento.AtividadeLancamentoFuncionarios.Clear();
            AtividadeLancamento.AtividadeLancamentoFuncionarios.AddRange(funcionarios);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<AtividadeLancamentoMefViewModel> mefs)
        {
            AtividadeLancamento.AtividadeLancamentoMefs.Clear();
            AtividadeLancamento.AtividadeLancamentoMefs.AddRange(mefs);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<Localizacao> localizacoes)
        {
            AtividadeLancamento.Localizacoes.Clear();
            AtividadeLancamento.Localizacoes.AddRange(localizacoes);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<LocalizacaoSub> localizacoesSub)
        {
            AtividadeLancamento.Localizacoessub.Clear();
            AtividadeLancamento.Localizacoessub.AddRange(localizacoesSub);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<LocalizacaoEspecifica> localizacoesEspecifica)
        {
            AtividadeLancamento.Localizacoesespecifica.Clear();
            AtividadeLancamento.Localizacoesespecifica.AddRange(localizacoesEspecifica);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<AtividadeLancamentoProdutoViewModel> produtos)
        {
            AtividadeLancamento.AtividadeLancamentoProdutos.Clear();
            AtividadeLancamento.AtividadeLancamentoProdutos.AddRange(produtos);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<AtividadeLancamentoLoteViewModel> lotes)
        {
            AtividadeLancamento.AtividadeLancamentoLotes.Clear();
            AtividadeLancamento.AtividadeLancamentoLotes.AddRange(lotes);
        }

        private void UpdateLancamentoAtividadeProperty(ExtendedList<Requisicao> requisicoes)
        {
            AtividadeLancamento.Requisicoes.Clear();
            AtividadeLancamento.Requisicoes.AddRange(requisicoes);
        }

        #endregion

        /// <summary>
        /// Removes one section from the form and resets its data, then hides every section that
        /// depends on it. Origin location hides sub, which hides specific; the same chain applies
        /// to destination; productive cycle hides stage; target hides evaluation. While editing,
        /// the single-value fields, requisitions and observation keep their values, but the list
        /// sections are always emptied.
        /// </summary>
        private async Task HideAsync(ETableSection e)
        {
            // Nothing is hidden while the first activity is being set up or while a QR code is
            // being read. The recursive calls below also stop here in those states.
            if (_firstAtividade)
                return;

            if (ReadingQrCode)
                return;

            switch (e)
            {
                case ETableSection.Funcionario:
                    // Empties the employee rows even while editing, because this call does not
                    // check _editing.
                    UpdateLancamentoAtividadeProperty(new ExtendedList<AtividadeLancamentoFuncionarioViewModel>());

                    // The section may never have been added, so it is removed only when the field
                    // is set.
                    if (TableSectionFuncionario != null)
                        Table.Root.Remove(TableSectionFuncionario);

                    // Nulling the field and its cell makes later calls treat the section as
                    // absent, so a second hide does nothing to the table.
                    TableSectionFuncionario = null;
                    TextCellFuncionario = null;
                    // Every case ends by jumping to Data, which just returns. The jump keeps a
                    // case from falling into the next one.
                    goto case ETableSection.Data;
                case ETableSection.Mef:
                    UpdateLancamentoAtividadeProperty(new ExtendedList<AtividadeLancamentoMefViewModel>());

                    if (TableSectionMef != null)
                        Table.Root.Remove(TableSectionMef);

                    TableSectionMef = null;
                    TextCellMef = null;
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoOrigem:
                    UpdateLancamentoAtividadeProperty(new ExtendedList<Localizacao>());

                    if (TableSectionLocalizacao != null)
                        Table.Root.Remove(TableSectionLocalizacao);

                    TableSectionLocalizacao = null;
                    TextCellLocalizacao = null;

                    // Hiding the origin also hides the sub-origin, which in turn hides the
                    // specific origin, so no child section outlives its parent.
                    await HideAsync(ETableSection.LocalizacaoSubOrigem);
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoSubOrigem:
                    UpdateLancamentoAtividadeProperty(new ExtendedList<LocalizacaoSub>());

                    if (TableSectionLocalizacaoSub != null)
                        Table.Root.Remove(TableSectionLocalizacaoSub);

                    TableSectionLocalizacaoSub = null;
                    TextCellLocalizacaoSub = null;

                    await HideAsync(ETableSection.LocalizacaoEspecificaOrigem);
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoEspecificaOrigem:
                    UpdateLancamentoAtividadeProperty(new ExtendedList<LocalizacaoEspecifica>());

                    if (TableSectionLocalizacaoEspecifica != null)
                        Table.Root.Remove(TableSectionLocalizacaoEspecifica);

                    TableSectionLocalizacaoEspecifica = null;
                    TextCellLocalizacaoEspecifica = null;
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoDestino:
                    // When editing, the saved destination location is kept and only the section is
                    // removed. Otherwise the id and the object are both cleared so they stay
                    // consistent.
                    if (!_editing)
                    {
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao = null;
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.Localizacao = null;
                    }

                    if (TableSectionLocalizacaoDestino != null)
                        Table.Root.Remove(TableSectionLocalizacaoDestino);

                    TableSectionLocalizacaoDestino = null;
                    TextCellLocalizacaoDestino = null;

                    // Removes the destination sub-location and, through it, the specific
                    // destination.
                    await HideAsync(ETableSection.LocalizacaoSubDestino);
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoSubDestino:
                    if (!_editing)
                    {
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub = null;
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoSub = null;
                    }

                    if (TableSectionLocalizacaoSubDestino != null)
                        Table.Root.Remove(TableSectionLocalizacaoSubDestino);

                    TableSectionLocalizacaoSubDestino = null;
                    TextCellLocalizacaoSubDestino = null;

                    await HideAsync(ETableSection.LocalizacaoEspecificaDestino);
                    goto case ETableSection.Data;
                case ETableSection.LocalizacaoEspecificaDestino:
                    if (!_editing)
                    {
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoEspecifica = null;
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoEspecifica = null;
                    }

                    if (TableSectionLocalizacaoEspecificaDestino != null)
                        Table.Root.Remove(TableSectionLocalizacaoEspecificaDestino);

                    TableSectionLocalizacaoEspecificaDestino = null;
                    TextCellLocalizacaoEspecificaDestino = null;
                    goto case ETableSection.Data;
                // The productive cycle and its stage are reset together, because hiding the cycle
                // also hides Estagio below.
                case ETableSection.CicloProdutivo:
                    if (!_editing)
                    {
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.CicloProdutivo = null;
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.IdCicloProdutivo = null;
                    }

                    if (TableSectionCicloProdutivo != null)
                        Table.Root.Remove(TableSectionCicloProdutivo);

                    TableSectionCicloProdutivo = null;
                    TextCellCicloProdutivo = null;

                    await HideAsync(ETableSection.Estagio);
                    goto case ETableSection.Data;
                case ETableSection.Estagio:
                    if (!_editing)
                    {
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.IdEstagio = null;
                        AtividadeLancamento.AtividadeLancamentoLocalizacao.Estagio = null;
                    }

                    if (TableSectionEstagio != null)
                        Table.Root.Remove(TableSectionEstagio);

                    TableSectionEstagio = null;
                    TextCellEstagio = null;
                    goto case ETableSection.Data;
                case ETableSection.Produto:
                    // Product rows are emptied whether or not the entry is being edited.
                    UpdateLancamentoAtividadeProperty(new ExtendedList<AtividadeLancamentoProdutoViewModel>());

                    if (TableSectionProduto != null)
                        Table.Root.Remove(TableSectionProduto);

                    TableSectionProduto = null;
                    TextCellProduto = null;
                    goto case ETableSection.Data;
                case ETableSection.Lote:
                    // Empties the lot rows through the overload, so the list's OnAdd handler still
                    // fires.
                    UpdateLancamentoAtividadeProperty(new ExtendedList<AtividadeLancamentoLoteViewModel>());

                    if (TableSectionLote != null)
                        Table.Root.Remove(TableSectionLote);

                    TableSectionLote = null;
                    TextCellLote = null;
                    goto case ETableSection.Data;
                case ETableSection.DescarteMotivo:
                    if (!_editing)
                    {
                        AtividadeLancamento.IdDescarteMotivo = null;
                        AtividadeLancamento.DescarteMotivo = null;
                    }

                    if (TableSectionDescarteMotivo != null)
                        Table.Root.Remove(TableSectionDescarteMotivo);

                    TableSectionDescarteMotivo = null;
                    TextCellDescarteMotivo = null;
                    goto case ETableSection.Data;
                case ETableSection.Alvo:
                    if (!_editing)
                    {
                        AtividadeLancamento.IdAlvo = null;
                        AtividadeLancamento.Alvo = null;
                    }

                    if (TableSectionAlvo != null)
                        Table.Root.Remove(TableSectionAlvo);

                    TableSectionAlvo = null;
                    TextCellAlvo = null;

                    // The evaluation belongs to the target, so hiding the target also hides and,
                    // when not editing, clears the evaluation.
                    await HideAsync(ETableSection.Avaliacao);
                    goto case ETableSection.Data;
                case ETableSection.Avaliacao:
                    if (!_editing)
                    {
                        AtividadeLancamento.IdAlvoAvaliacao = null;
                        AtividadeLancamento.Avaliacao = null;
                    }

                    if (TableSectionAvaliacao != null)
                        Table.Root.Remove(TableSectionAvaliacao);

                    TableSectionAvaliacao = null;
                    TextCellAvaliacao = null;
                    goto case ETableSection.Data;
                case ETableSection.Requisicoes:
                    if (!_editing)
                        AtividadeLancamento.Requisicoes.Clear();

                    if (TableSectionRequisicao != null)
                        Table.Root.Remove(TableSectionRequisicao);

                    TableSectionRequisicao = null;
                    TextCellRequisicao = null;
                    goto case ETableSection.Data;
                case ETableSection.Observacao:
                    // The observation is reset to an empty text, not to null.
                    if (!_editing)
                        AtividadeLancamento.Observacao = string.Empty;

                    if (TableSectionObservacao != null)
                        Table.Root.Remove(TableSectionObservacao);

                    TableSectionObservacao = null;
                    TextCellObservacao = null;
                    goto case ETableSection.Data;
                case ETableSection.NovaEmpresa:
                    if (!_editing)
                    {
                        AtividadeLancamento.NovaEmpresa = null;
                        AtividadeLancamento.NovaEmpresaDescricao = null;
                    }

                    if (TableSectionNovaEmpresa != null)
                        Table.Root.Remove(TableSectionNovaEmpresa);

                    TableSectionNovaEmpresa = null;
                    TextCellNovaEmpresa = null;
                    goto case ETableSection.Data;
                // Atividade and Data have no section to remove here, and reaching them ends the
                // method.
                case ETableSection.Atividade:
                case ETableSection.Data:
                    return;
                default:
                    // Any value without a case throws, including ColunaPersonalizada, which this
                    // method does not handle.
                    throw new ArgumentOutOfRangeException(nameof(e), e, null);
            }
        }

        /// <summary>
        /// Pairs each custom-column section with its column definition. It must already hold a list
        /// before CreateColunaPersonalizada runs, because that method adds to it.
        /// </summary>
        private List<ColunaPersonalizadaAtividadeAux> ColunasPersonalizadasTableSections { get; set; }

        /// <summary>
        /// Builds one section for a custom column, with a cell that fits its type, fills it from
        /// value when given, then records it and inserts it into the table. Text and integer
        /// columns show value as it is, or an empty entry when value is null.
        /// </summary>
        private async Task CreateColunaPersonalizada(ColunasPersonalizadas c, string value = null)
        {
            TableSection section = null;

            switch (c.TipoColuna)
            {
                case TipoCampoColunaPersonalizada.TIPO_VARCHAR:
                    var entry = new EntryCell
                    {
                        LabelColor = Color.Transparent,
                        Keyboard = Keyboard.Text,
                        Text = value ?? string.Empty
                    };
                    section = new TableSection(c.AliasColuna)
                    {
                        entry
                    };
                    break;
                case TipoCampoColunaPersonalizada.TIPO_INT:
                    var entryInt = new EntryCell
                    {
                        LabelColor = Color.Transparent,
                        Keyboard = Keyboard.Numeric,
                        Text = value ?? string.Empty
                    };
                    section = new TableSection(c.AliasColuna)
                    {
                        entryInt
                    };
                    break;
                case TipoCampoColunaPersonalizada.TIPO_DECIMAL:
                    // Parses value with the number format of the culture from _localizeService,
                    // then formats it again with the thread's current culture. For example, "3,5"
                    // read under a comma-decimal culture is 3.5, which is then shown in the
                    // current culture's own style.
                    var entryDecimal = new EntryCell
                    {
                        LabelColor = Color.Transparent,
                        Keyboard = Keyboard.Numeric,
                        Text = string.IsNullOrEmpty(value) ? string.Empty : Convert.ToDecimal(value, _localizeService.GetCurrentCultureInfo().NumberFormat).ToString()
                    };
                    section = new TableSection(c.AliasColuna)
                    {
                        entryDecimal
                    };
                    break;
                case TipoCampoColunaPersonalizada.TIPO_BIT:
                    var switchBit = new SwitchCell
                    {
                        Text = c.AliasColuna,
                        On = value != null && Convert.ToBoolean(value)
                    };
                    section = new TableSection(c.AliasColuna)
                    {
                        switchBit
                    };
                    break;
                case TipoCampoColunaPersonalizada.TIPO_DATETIME:
                    var date = new ExtendedViewCellDate();
                    // With no value the date picker keeps the date the cell starts with. Otherwise
                    // value is parsed with the localize service's date format.
                    if (!string.IsNullOrEmpty(value))
                    {
                        date.DatePicker.Date = Convert.ToDateTime(value, _localizeService.GetCurrentCultureInfo().DateTimeFormat);
                    }
                    section = new TableSection(c.AliasColuna)
                    {
                        date
                    };
                    break;
            }

            // The section is recorded before it is inserted, so the list already holds it while
            // the insert is awaited.
            ColunasPersonalizadasTableSections.Add(new ColunaPersonalizadaAtividadeAux
            {
                Section = section,
                ColunaPersonalizada = c
            });

            // Places the section at the index that GetIndextableForSection gives for custom
            // columns.
            await TableAddSectionAt(GetIndextableForSection(ETableSection.ColunaPersonalizada, true),
                section);
        }

        private async Task CallScanPageQRCodeReservado()
        {
            try
            {
                // Takes the first own-production product that has no reserved lot QR code yet.
                // Each call scans for a single product, and when every such product is filled
                // nothing happens.
                var produto = AtividadeLancamento.AtividadeLancamentoProdutos.FirstOrDefault(i => i.Produto.TipoNovo == TipoProduto.ProducaoPropria
                    && string.IsNullOrEmpty(i.QRCodeNumeroLoteReservado));

                if (produto != null)
                {
                    // The scan result arrives in a callback; QRCodeReservadoLido closes the scanner
                    // and shows its alerts, so it runs on the main thread.
                    var scan = new ScanPage(codigo => Device.BeginInvokeOnMainThread(() => QRCodeReservadoLido(produto, codigo)),
                        true, null,
                        $"{AppResources.CameraInstructionBottom} do lote reservado, PRODUTO: {produto.DescricaoProduto}");

                    // The scanner is pushed on the navigation stack, and the read code comes back
                    // through the callback above.
                    await Navigation.PushAsync(scan);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a product row without a Produto, is logged as a crash and
                // not rethrown, so the page stays open.
                LogCrash(e, nameof(LancamentoAtividadePage) + "/CallScanPage");
            }
        }

        /// <summary>
        /// Refreshes one section after its data changed: UpdateScreenPropsEvent shows it and the
        /// sections that depend on it, rebuilds the display texts and saves the draft.
        /// </summary>
        public async Task UpdateScreenAsync(ETableSection e, bool auxChangedAtividade = false)
        {
            // Awaits the whole refresh, so a caller that awaits this method sees the section and
            // its dependents already updated.
            await UpdateScreenPropsEvent(e, auxChangedAtividade);
        }
    }
}
