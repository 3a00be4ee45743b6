/*
 * Builds the activity-launch view model (AtividadeLancamentoViewModel) that the app's screens
 * edit, mostly from planning records (Planejamento). A record without detail text gives a bare DTO
 * holding its date, activity and lot. A record with detail text has that JSON deserialized, and
 * several records are merged into one DTO. MapToViewModel then maps the DTO, fills each lot,
 * employee, MEF and product line with its entity from services resolved at call time, and can
 * recompute lot movement totals from QR code reads. UpdateDisplayText and UpdateSelectedLists then
 * adjust that view model in place, and the settings key "LancamentoAtividadeCurrent" links
 * CheckOnGoingAtividadeLancamento and CancelarAtividadeLancamento to the launch in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using Newtonsoft.Json;

namespace FENLEVIA.App.Utilities.Helpers
{
    /// <summary>
    /// Static extension-method holder; every service it uses is resolved through Resolver inside
    /// each call, so no service reference survives between calls, and the only shared state is the
    /// static members.
    /// </summary>
    public static class AtividadeLancamento
    {
        public static bool AuxLoteCalculateMovimento { get; set; }

        /// <summary>
        /// Returns null instead of throwing when any lookup or mapping step fails (the catch logs
        /// it under _category), so every caller has to check the result.
        /// </summary>
        public static async Task<AtividadeLancamentoViewModel> MapToViewModel(this AtividadeLancamentoDTO model, bool editing = false)
        {
            try
            {
                AtividadeLancamentoViewModel atividadeLancamento = AutoMapper.Mapper.Map<AtividadeLancamentoDTO, AtividadeLancamentoViewModel>(model);

                IFuncionarioService serviceFuncionario = Resolver.Resolve<IFuncionarioService>();
                IMefService serviceMef = Resolver.Resolve<IMefService>();
                ILoteService serviceLote = Resolver.Resolve<ILoteService>();
                IProdutoService serviceProduto = Resolver.Resolve<IProdutoService>();
                IAtividadeService atividadeService = Resolver.Resolve<IAtividadeService>();
                
                // The rest of the method reads InformarLotes and
                // InformarLeituraDeMovimentoPorQrCode from the activity, so it is loaded by
                // IdAtividade when the mapping left it empty; a failed load ends in the catch
                // below.
                if (atividadeLancamento.Atividade == null)
                {
                    atividadeLancamento.Atividade = await atividadeService.GetByIdAsync(atividadeLancamento.IdAtividade);
                }

                // Activities that take no lots lose their lot lines here, so the lot loop below
                // does nothing and the QR-code totals have no lots to update.
                if (!atividadeLancamento.Atividade.InformarLotes)
                {
                    atividadeLancamento.AtividadeLancamentoLotes.Clear();
                }

                foreach (var item in atividadeLancamento.AtividadeLancamentoLotes)
                {
                    // Every line gets a fresh Guid string as Id, so mapping the same DTO twice
                    // yields different Ids on its lines.
                    item.Id = Guid.NewGuid().ToString();
                    // By default the whole lot is moved: the lot's own amounts seed the movement
                    // fields, e.g. a lot with Quantidade 120 and QuantidadeRecipiente 6 starts
                    // with QuantidadeMovimento 120, QuantidadeMovimentoRecipiente 6 and
                    // QuantidadeLote 120.
                    item.Lote = await serviceLote.GetFullByIdAsync(item.IdLote);
                    // The recipient product is fetched only when the lot names one; otherwise
                    // item.Recipiente keeps whatever the mapping gave it.
                    if (item.Lote.IdRecipiente.HasValue)
                    {
                        item.Recipiente = await serviceProduto.GetByIdAsync(item.Lote.IdRecipiente.Value);
                    }
                    item.IsSelected = true;
                    item.QuantidadeMovimento = item.Lote.Quantidade;
                    item.QuantidadeMovimentoRecipiente = item.Lote.QuantidadeRecipiente;
                    item.QuantidadeLote = item.Lote.Quantidade;
                }

                // Employees, MEFs and products follow the lot pattern: new Id, entity loaded by
                // its id, and marked selected, so UpdateDisplayText counts every loaded line as
                // chosen.
                foreach (var item in atividadeLancamento.AtividadeLancamentoFuncionarios)
                {
                    item.Id = Guid.NewGuid().ToString();
                    item.Funcionario = await serviceFuncionario.GetByIdAsync(item.IdFuncionario);
                    item.IsSelected = true;
                }
                foreach (var item in atividadeLancamento.AtividadeLancamentoMefs)
                {
                    item.Id = Guid.NewGuid().ToString();
                    item.Mef = await serviceMef.GetByIdAsync(item.IdMef);
                    item.IsSelected = true;
                }
                foreach (var item in atividadeLancamento.AtividadeLancamentoProdutos)
                {
                    item.Id = Guid.NewGuid().ToString();
                    item.Produto = await serviceProduto.GetByIdAsync(item.IdProduto);
                    item.IsSelected = true;
                }

                // Must run after the lot loop, because the QR-code totals read item.Lote; it
                // replaces the movement view strings with totals built from the reads.
                if (atividadeLancamento.Atividade.InformarLeituraDeMovimentoPorQrCode)
                {
                    await UpdateMovimentoBasedOnQrCodeReads(atividadeLancamento);
                }

                return atividadeLancamento;
            }
            catch (Exception ex)
            {
                Crash.Log(ex, _category, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return null;
        }

        /// <summary>
        /// True only when an activity is loaded with a nonzero Id; a view model whose Atividade has
        /// Id 0 counts as not started.
        /// </summary>
        public static bool HasStarted(this AtividadeLancamentoViewModel model)
        {
            return model.Atividade != null && model.Atividade.Id != 0;
        }

        /// <summary>
        /// Every id-backed text (target, evaluation, discard reason, new company) keeps its current
        /// value when its id is set and becomes a prompt resource when the id is null. Each list
        /// then shows a generic plural text for more than one entry, the entry's own name for
        /// exactly one, and a prompt for none.
        /// </summary>
        public static AtividadeLancamentoViewModel UpdateDisplayText(this AtividadeLancamentoViewModel model)
        {
            try
            {
                model.Alvo = !model.IdAlvo.HasValue
                    ? AppResources.SelecioneAlvo
                    : model.Alvo;
                model.Avaliacao = !model.IdAlvoAvaliacao.HasValue
                    ? AppResources.SelecioneAlvoAvaliacao
                    : model.Avaliacao;
                model.DescarteMotivo = !model.IdDescarteMotivo.HasValue
                    ? AppResources.SelecioneDescarteMotivo
                    : model.DescarteMotivo;

                model.NovaEmpresaDescricao = !model.NovaEmpresa.HasValue
                                            ? AppResources.SelecioneEmpresa
                                            : model.NovaEmpresaDescricao;

                // Only lines with IsSelected count; e.g. two selected employees give
                // DisplayTextAtividadeLancamentoFuncionario, while one gives that employee's
                // NomeFuncionario.
                model.DisplayTextFuncionario = model.AtividadeLancamentoFuncionarios.Count(i => i.IsSelected) > 1
                                                ? AppResources.DisplayTextAtividadeLancamentoFuncionario
                                                : model.AtividadeLancamentoFuncionarios.Any(i => i.IsSelected)
                                                    ? model.AtividadeLancamentoFuncionarios.First(i => i.IsSelected).NomeFuncionario
                                                    : AppResources.SelecioneFuncionario;

                model.DisplayTextMef = model.AtividadeLancamentoMefs.Count(i => i.IsSelected) > 1
                                                ? AppResources.DisplayTextAtividadeLancamentoMef
                                                : model.AtividadeLancamentoMefs.Any(i => i.IsSelected)
                                                    ? model.AtividadeLancamentoMefs.First(i => i.IsSelected).DescricaoMef
                                                    : AppResources.SelecioneMef;

                // The three location lists have no selection flag and are counted whole, so one
                // entry shows its Descricao and two or more show the generic text.
                model.DisplayTextLocalizacao = model.Localizacoes.Count > 1
                                                        ? AppResources.DisplayTextAtividadeLancamentoLocalizacao
                                                        : model.Localizacoes.Any()
                                                            ? model.Localizacoes.First().Descricao
                                                            : AppResources.SelecioneLocalizacao;
                model.DisplayTextLocalizacaoSub = model.Localizacoessub.Count > 1
                                                        ? AppResources.DisplayTextAtividadeLancamentoLocalizacaoSub
                                                        : model.Localizacoessub.Any()
                                                            ? model.Localizacoessub.First().Descricao
                                                            : AppResources.SelecioneLocalizacaoSub;
                model.DisplayTextLocalizacaoEspecifica = model.Localizacoesespecifica.Count > 1
                                                        ? AppResources.DisplayTextAtividadeLancamentoLocalizacaoEspecificas
                                                        : model.Localizacoesespecifica.Any()
                                                            ? model.Localizacoesespecifica.First().Descricao
                                                            : AppResources.SelecioneLocalizacaoEspecificas;

                // The single-lot case reads Lote.Descricao, so the selected lot must have its Lote
                // loaded, as MapToViewModel does; a null Lote throws, and the catch logs it and
                // the method returns null.
                model.DisplayTextLote = model.AtividadeLancamentoLotes.Count(i => i.IsSelected) > 1
                                                        ? AppResources.DisplayTextAtividadeLancamentoLote
                                                        : model.AtividadeLancamentoLotes.Any(i => i.IsSelected)
                                                            ? model.AtividadeLancamentoLotes.First(i => i.IsSelected).Lote.Descricao
                                                            : AppResources.SelecioneLoteProducao;

                model.DisplayTextProduto = model.AtividadeLancamentoProdutos.Count(i => i.IsSelected) > 1
                                                ? AppResources.DisplayTextAtividadeLancamentoProduto
                                                : model.AtividadeLancamentoProdutos.Any(i => i.IsSelected)
                                                    ? model.AtividadeLancamentoProdutos.First(i => i.IsSelected).DescricaoProduto
                                                    : AppResources.SelecioneProduto;

                return model;
            }
            catch (Exception ex)
            {
                Crash.Log(ex, _category, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return null;
        }

        /// <summary>
        /// Marks every line of the four line lists as selected and returns the same instance for
        /// chaining; the location lists are not touched, and there is no catch, so a null list
        /// throws to the caller.
        /// </summary>
        public static AtividadeLancamentoViewModel UpdateSelectedLists(this AtividadeLancamentoViewModel model)
        {
            foreach (var item in model.AtividadeLancamentoFuncionarios)
            {
                item.IsSelected = true;
            }
            foreach (var item in model.AtividadeLancamentoMefs)
            {
                item.IsSelected = true;
            }
            foreach (var item in model.AtividadeLancamentoProdutos)
            {
                item.IsSelected = true;
            }
            foreach (var item in model.AtividadeLancamentoLotes)
            {
                item.IsSelected = true;
            }

            return model;
        }

        /// <summary>
        /// The running totals live only in the view strings: each lot is reset to "0", then each QR
        /// code read parses the current strings, adds one container and the lot's per-container
        /// share, and writes the strings back. A lot with no reads ends at "0" and "0".
        /// </summary>
        public static async Task UpdateMovimentoBasedOnQrCodeReads(this AtividadeLancamentoViewModel atividadeLancamento)
        {
            try
            {
                foreach (var item in atividadeLancamento.AtividadeLancamentoLotes)
                {
                    item.QuantidadeMovimentoView = "0";
                    item.QuantidadeMovimentoRecipienteView = "0";

                    foreach (var qrCode in item.MovimentoRecipienteQrCode)
                    {
                        // An empty string counts as zero; after the reset above the first read
                        // always starts from "0".
                        var lPartQuantity = string.IsNullOrEmpty(item.QuantidadeMovimentoView) ? "0" : item.QuantidadeMovimentoView;
                        var lQuantity = Convert.ToDecimal(lPartQuantity);
                        
                        var lPartQuantityRecipiente = string.IsNullOrEmpty(item.QuantidadeMovimentoRecipienteView) ? "0" : item.QuantidadeMovimentoRecipienteView;
                        var lQuatityRecipient = Convert.ToInt32(lPartQuantityRecipiente);

                        // Taken together, the clauses require the lot's Recipiente to be null and
                        // IdRecipiente to hold a nonzero value. The check reads
                        // item.Lote.Recipiente, but the result is stored on item.Recipiente, so
                        // the lookup repeats for each read of that lot.
                        if ((null == item.Lote.Recipiente || item.Lote.IdRecipiente == 0)
                            && item.Lote?.IdRecipiente.HasValue == true
                            && item.Lote?.IdRecipiente != 0
                            && item.Lote.IdRecipiente.HasValue)
                        {
                            item.Recipiente = await Resolver.Resolve<IProdutoService>().GetByIdAsync((int)item.Lote?.IdRecipiente);
                        }

                        // The per-container share is the line's Quantidade divided by its
                        // QuantidadeRecipiente: with 100 and 4, three reads give a quantity of 75
                        // and a container count of 3.
                        lQuantity += Convert.ToDecimal(item.Quantidade / item.QuantidadeRecipiente);
                        lQuatityRecipient = lQuatityRecipient + 1;

                        // The formatted total is parsed again by Convert.ToDecimal on the next
                        // read, so FormatNumber's output has to stay readable by that parser.
                        item.QuantidadeMovimentoView = String.FormatNumber(lQuantity);
                        item.QuantidadeMovimentoRecipienteView = lQuatityRecipient.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; lots handled before the failure keep their
                // new totals, and the caller cannot tell that the update stopped part-way.
                Crash.Log(ex, _category, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Merges several planning records into one launch. If none has detail text, the first
        /// record supplies the date and activity, and each record adds one lot line. Otherwise the
        /// detail JSON of each record is deserialized and merged. Either way the result goes
        /// through MapToViewModel, and null is returned on any failure.
        /// </summary>
        public static async Task<AtividadeLancamentoViewModel> GetAtividadeLancamentoAsync(this IEnumerable<Planejamento> planejamentos)
        {
            try
            {
                AtividadeLancamentoDTO atividadelancamentodto = new AtividadeLancamentoDTO();


                // An empty sequence also passes this test; FirstOrDefault then gives null, reading
                // its Data throws, and the method logs the error and returns null.
                if (planejamentos.All(i => string.IsNullOrEmpty(i.AtividadeDetalhe)))
                {
                    Planejamento planejamento = planejamentos.FirstOrDefault();

                    ExtendedList<AtividadeLancamentoLoteDTO> atividadeLancamentoLotes = new ExtendedList<AtividadeLancamentoLoteDTO>();
                    foreach (var item in planejamentos)
                    {
                        // No de-duplication here: two records for the same lot give two lot lines.
                        atividadeLancamentoLotes.Add(new AtividadeLancamentoLoteDTO { IdLote = item.IdLote });
                    }

                    atividadelancamentodto = new AtividadeLancamentoDTO
                    {
                        DataInicial = planejamento.Data,
                        IdAtividade = planejamento.IdAtividade,
                        AtividadeLancamentoLotes = atividadeLancamentoLotes,
                        Planejamento = true,
                        PlanejamentoHasDetails = false,
                        IdPlanejamentos = planejamentos.Select(i => i.Id)
                    };
                }
                else
                {
                    List<int> atividadesDetalhesIds = new List<int>();
                    // Grouping by the raw JSON text means records with identical detail text are
                    // merged only once, through the group's first record.
                    var groupPlanejamentos = planejamentos.GroupBy(i => i.AtividadeDetalhe);
                    foreach (var item in groupPlanejamentos)
                    {
                        Planejamento planejamento = item.FirstOrDefault();

                        // A group is also skipped when its first record's IdAtividadeDetalhe was
                        // already handled. A null id never equals a stored int, so records without
                        // one are never skipped, though 0 is recorded for them.
                        if (atividadesDetalhesIds.Any(i => i == planejamento.IdAtividadeDetalhe))
                        {
                            continue;
                        }

                        atividadesDetalhesIds.Add(planejamento.IdAtividadeDetalhe ?? 0);

                        DetalheAtividadeLancamento atividadeDetails = JsonConvert.DeserializeObject<DetalheAtividadeLancamento>(planejamento.AtividadeDetalhe);

                        // Employees and MEFs are merged as a union by id, keeping the first copy;
                        // e.g. details holding employees 1,2 and 2,3 give 1,2,3.
                        if (atividadeDetails.Funcionarios.Any(i => !atividadelancamentodto.AtividadeLancamentoFuncionarios.Any(j => j.IdFuncionario == i.IdFuncionario)))
                        {
                            atividadelancamentodto.AtividadeLancamentoFuncionarios.AddRange(List.ToExtendedList(atividadeDetails.Funcionarios.Where(i => !atividadelancamentodto.AtividadeLancamentoFuncionarios.Any(j => j.IdFuncionario == i.IdFuncionario))));
                        }

                        if (atividadeDetails.MEFs.Any(i => !atividadelancamentodto.AtividadeLancamentoMefs.Any(j => j.IdMef == i.IdMef)))
                        {
                            atividadelancamentodto.AtividadeLancamentoMefs.AddRange(List.ToExtendedList(atividadeDetails.MEFs.Where(i => !atividadelancamentodto.AtividadeLancamentoMefs.Any(j => j.IdMef == i.IdMef))));
                        }

                        // Products from this detail are merged only when it brings at least one
                        // lot not yet present. That is why this runs before its lots are added
                        // below: afterwards every lot would be present and no product would merge.
                        // A product id already present has Quantidade and QuantidadeOriginal
                        // summed, e.g. 10 then 5 gives 15.
                        if (!atividadeDetails.Lotes.All(i => atividadelancamentodto.AtividadeLancamentoLotes.Any(j => j.IdLote == i.IdLote)))
                        {
                            foreach (var prod in atividadeDetails.Produtos)
                            {
                                if (atividadelancamentodto.AtividadeLancamentoProdutos.Any(j => j.IdProduto == prod.IdProduto))
                                {
                                    atividadelancamentodto.AtividadeLancamentoProdutos.First(j => j.IdProduto == prod.IdProduto).Quantidade += prod.Quantidade;
                                    atividadelancamentodto.AtividadeLancamentoProdutos.First(j => j.IdProduto == prod.IdProduto).QuantidadeOriginal += prod.QuantidadeOriginal;
                                }
                                else
                                {
                                    atividadelancamentodto.AtividadeLancamentoProdutos.Add(prod);
                                }
                            }
                        }

                        if (atividadeDetails.Lotes.Any(i => !atividadelancamentodto.AtividadeLancamentoLotes.Any(j => j.IdLote == i.IdLote)))
                        {
                            atividadelancamentodto.AtividadeLancamentoLotes.AddRange(List.ToExtendedList(atividadeDetails.Lotes.Where(i => !atividadelancamentodto.AtividadeLancamentoLotes.Any(j => j.IdLote == i.IdLote))));
                        }

                        // QR codes are appended with no check for duplicates.
                        atividadelancamentodto.AtividadeLancamentoQrCodes.AddRange(List.ToExtendedList(atividadeDetails.QrCodes));

                        // These single values, and the location block below, are overwritten by
                        // each merged detail, so the last group processed decides them.
                        atividadelancamentodto.IdAlvo = atividadeDetails.IdAlvo;
                        atividadelancamentodto.Alvo = atividadeDetails.Alvo;
                        atividadelancamentodto.IdAlvoAvaliacao = atividadeDetails.IdAvaliacao;
                        atividadelancamentodto.Avaliacao = atividadeDetails.Avaliacao;
                        atividadelancamentodto.DataInicial = atividadeDetails.DataInicial;
                        atividadelancamentodto.DataFinal = atividadeDetails.DataFinal;
                        atividadelancamentodto.IdInsumo = atividadeDetails.IdInsumo;
                        atividadelancamentodto.IdAtividade = atividadeDetails.IdAtividade;

                        atividadelancamentodto.IdDescarteMotivo = atividadeDetails.IdMotivoDescarte;
                        atividadelancamentodto.DescarteMotivo = atividadeDetails.MotivoDescarte;

                        atividadelancamentodto.AtividadeLancamentoLocalizacao = new AtividadeLancamentoLocalizacaoDTO
                        {
                            IdCicloProdutivo = atividadeDetails.IdCicloProdutivo,
                            CicloProdutivo = atividadeDetails.CicloProdutivo,
                            IdEstagio = atividadeDetails.IdEstagio,
                            Estagio = atividadeDetails.Estagio,
                            IdLocalizacao = atividadeDetails.IdLocalizacao,
                            Localizacao = atividadeDetails.Localizacao,
                            IdLocalizacaoSub = atividadeDetails.IdSubLocalizacao,
                            LocalizacaoSub = atividadeDetails.SubLocalizacao,
                            IdLocalizacaoEspecifica = atividadeDetails.IdLocalizacaoEspecifica,
                            LocalizacaoEspecifica = atividadeDetails.LocalizacaoEspecifica
                        };
                        atividadelancamentodto.Planejamento = true;
                        atividadelancamentodto.PlanejamentoHasDetails = true;
                        atividadelancamentodto.Observacao = atividadeDetails.Observacao;
                        atividadelancamentodto.NovaEmpresaDescricao = atividadeDetails.NovaEmpresaDescricao;
                    }
                    // Keeps the ids of all input records, including those whose groups were
                    // skipped above.
                    atividadelancamentodto.IdPlanejamentos = planejamentos.Select(i => i.Id);
                }

                // MapToViewModel returns null on its own failure, and that null is passed straight
                // back to the caller.
                return await atividadelancamentodto.MapToViewModel();
            }
            catch (Exception ex)
            {
                Crash.Log(ex, _category, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return null;
        }

        /// <summary>
        /// Single-record counterpart of the method above: the same two cases, but the detail lists
        /// are copied as they are, with no merging and no de-duplication. Failures are logged and
        /// null is returned.
        /// </summary>
        public static async Task<AtividadeLancamentoViewModel> GetAtividadeLancamentoAsync(this Planejamento planejamento)
        {
            try
            {
                AtividadeLancamentoDTO atividadelancamentodto;

                if (string.IsNullOrEmpty(planejamento.AtividadeDetalhe))
                {
                    atividadelancamentodto = new AtividadeLancamentoDTO
                    {
                        DataInicial = planejamento.Data,
                        IdAtividade = planejamento.IdAtividade,
                        AtividadeLancamentoLotes = new ExtendedList<AtividadeLancamentoLoteDTO>
                        {
                            new AtividadeLancamentoLoteDTO { IdLote = planejamento.IdLote }
                        },
                        Planejamento = true,
                        PlanejamentoHasDetails = false,
                        IdPlanejamentos = new List<int> { planejamento.Id }
                    };
                }
                else
                {
                    // The whole launch comes from the record's detail JSON; the record itself
                    // supplies only its Id, stored in IdPlanejamentos.
                    DetalheAtividadeLancamento atividadeDetails = JsonConvert.DeserializeObject<DetalheAtividadeLancamento>(planejamento.AtividadeDetalhe);

                    atividadelancamentodto = new AtividadeLancamentoDTO
                    {
                        AtividadeLancamentoFuncionarios = atividadeDetails.Funcionarios.ToExtendedList(),
                        AtividadeLancamentoMefs = atividadeDetails.MEFs.ToExtendedList(),
                        AtividadeLancamentoLotes = atividadeDetails.Lotes.ToExtendedList(),
                        AtividadeLancamentoProdutos = atividadeDetails.Produtos.ToExtendedList(),
                        AtividadeLancamentoQrCodes = atividadeDetails.QrCodes.ToExtendedList(),
                        IdAlvo = atividadeDetails.IdAlvo,
                        Alvo = atividadeDetails.Alvo,
                        IdAlvoAvaliacao = atividadeDetails.IdAvaliacao,
                        Avaliacao = atividadeDetails.Avaliacao,
                        DataInicial = atividadeDetails.DataInicial,
                        DataFinal = atividadeDetails.DataFinal,
                        IdInsumo = atividadeDetails.IdInsumo,
                        IdAtividade = atividadeDetails.IdAtividade,
                        IdDescarteMotivo = atividadeDetails.IdMotivoDescarte,
                        DescarteMotivo = atividadeDetails.MotivoDescarte,
                        AtividadeLancamentoLocalizacao = new AtividadeLancamentoLocalizacaoDTO
                        {
                            IdCicloProdutivo = atividadeDetails.IdCicloProdutivo,
                            CicloProdutivo = atividadeDetails.CicloProdutivo,
                            IdEstagio = atividadeDetails.IdEstagio,
                            Estagio = atividadeDetails.Estagio,
                            IdLocalizacao = atividadeDetails.IdLocalizacao,
                            Localizacao = atividadeDetails.Localizacao,
                            IdLocalizacaoSub = atividadeDetails.IdSubLocalizacao,
                            LocalizacaoSub = atividadeDetails.SubLocalizacao,
                            IdLocalizacaoEspecifica = atividadeDetails.IdLocalizacaoEspecifica,
                            LocalizacaoEspecifica = atividadeDetails.LocalizacaoEspecifica
                        },
                        Planejamento = true,
                        PlanejamentoHasDetails = true,
                        IdPlanejamentos = new List<int> { planejamento.Id },
                        Observacao = atividadeDetails.Observacao,
                        NovaEmpresaDescricao = atividadeDetails.NovaEmpresaDescricao
                    };
                }

                return await atividadelancamentodto.MapToViewModel();
            }
            catch (Exception ex)
            {
                Crash.Log(ex, _category, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return null;
        }

        /// <summary>
        /// Category string passed to Crash.Log by every catch in this class.
        /// </summary>
        public static string _category = "MP.App.Utilities.Helpers.AtividadeLancamento";

        /// <summary>
        /// Runs synchronously and wraps its answer in a completed Task; it is true when the
        /// settings hold a non-empty id under "LancamentoAtividadeCurrent".
        /// </summary>
        public static Task<bool> CheckOnGoingAtividadeLancamento()
        {
            var settingsService = Resolver.Resolve<Plugin.Settings.Abstractions.ISettings>();
            var atividadeLancamentoId = settingsService.GetValueOrDefault("LancamentoAtividadeCurrent", (string)null, (string)null);

            return Task.FromResult(!string.IsNullOrEmpty(atividadeLancamentoId));
        }

        /// <summary>
        /// Loads the launch whose id is stored under "LancamentoAtividadeCurrent" and deletes it
        /// with DeleteFullAsync; nothing is deleted when the lookup returns null. There is no
        /// catch, so service errors reach the caller.
        /// </summary>
        public static async Task CancelarAtividadeLancamento()
        {
            var settingsService = Resolver.Resolve<Plugin.Settings.Abstractions.ISettings>();
            var atividadeLancamentoService = Resolver.Resolve<IAtividadeLancamentoService>();
            var atividadeLancamentoId = settingsService.GetValueOrDefault("LancamentoAtividadeCurrent", (string)null, (string)null);
            var lancamentoAtividade = await atividadeLancamentoService.GetFullByIdAsync(atividadeLancamentoId);

            if (null != lancamentoAtividade)
            {
                await atividadeLancamentoService.DeleteFullAsync(lancamentoAtividade);
            }
        }
    }
}
