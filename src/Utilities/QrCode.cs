/*
 * Turns scanned QR code text into app records and applies them to an activity entry form.
 * GetObject matches the text against fixed '#TAG#' prefixes in a set order. It loads the matching
 * record through services taken from Resolver and returns it paired with a type marker.
 * ProcessReturn shows a not-found toast when that record is null. ReadQrCodeAsync takes such a
 * pair and adds, toggles or sets the matching data on an AtividadeLancamentoViewModel, returning a
 * message and the form sections to redraw. ReadQrCodeExpedicao runs GetObject and, for container
 * movement labels, fetches the lot from the server.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENLEVIA.App.Utilities
{
    /// <summary>
    /// Static helpers only; the one piece of state shared between calls is SequenciaLeitura.
    /// </summary>
    public static class QrCode
    {
        /// <summary>
        /// Receives every string passed to GetObject, in scan order, including ones that end in the
        /// not-recognized exception, because the append runs before any prefix test. Nothing in
        /// this class clears it, so it keeps growing across all scans in the process.
        /// </summary>
        public static List<string> SequenciaLeitura { get; set; }
        /// <summary>
        /// Passes the pair through unchanged; its only effect is the not-found toast when the
        /// object part is null. Branches that start from an empty placeholder object reach that
        /// toast only when a service lookup itself returns null.
        /// </summary>
        public static Tuple<Type, object> ProcessReturn(IDeviceActionService deviceActionService, Tuple<Type, object> retorno)
        {
            if (retorno.Item2 == null)
            {
                deviceActionService.Toast(FENLEVIA.App.Resources.AppResources.MensagemQRCodeRegistroNaoEncontrado, false);
            }
            return retorno;
        }

        /// <summary>
        /// Prefixes are tested top to bottom and the first match returns, so their order settles
        /// text that several tests could accept. When autoLoadProperty is false, the lookup
        /// branches skip the service call and return a blank placeholder of the right type. Replace
        /// strips every occurrence of a tag, not only the leading one.
        /// </summary>
        public static async Task<Tuple<Type, object>> GetObject(string qrcode, bool autoLoadProperty = true)
        {

            // Created on first use, so callers never have to set it up before scanning.
            if (SequenciaLeitura == null)
                SequenciaLeitura = new List<string>();

            SequenciaLeitura.Add(qrcode);

            // All services are resolved on every call, even though each branch uses at most a few
            // of them.
            var serviceFuncionario = Resolver.Resolve<IFuncionarioService>();
            var serviceMef = Resolver.Resolve<IMefService>();
            var serviceLote = Resolver.Resolve<ILoteService>();
            var serviceProduto = Resolver.Resolve<IProdutoService>();
            var serviceAtividade = Resolver.Resolve<IAtividadeService>();
            var serviceOrdemProducao = Resolver.Resolve<IOrdemProducaoService>();
            var serviceLocalizacao = Resolver.Resolve<IServiceLocalizacao>();
            var serviceLocalizacaoSub = Resolver.Resolve<ILocalizacaoSubService>();
            var serviceLocalizacaoEspecifica = Resolver.Resolve<ILocalizacaoEspecificaService>();
            var serviceDescarteMotivo = Resolver.Resolve<IDescarteMotivoService>();
            var serviceAlvo = Resolver.Resolve<IAlvoService>();
            var serviceAlvoAvaliacao = Resolver.Resolve<IAlvoAvaliacaoService>();
            var syncService = Resolver.Resolve<ISyncService>();
            var deviceActionService = Resolver.Resolve<IDeviceActionService>();
            var authService = Resolver.Resolve<IAuthService>();

            // '#OPCVH#' and '#OP#' differ at the fourth character, so neither prefix ever matches
            // the other's labels. An empty code after this tag fails every later test and ends in
            // the not-recognized exception.
            if (qrcode.StartsWith("#OPCVH#"))
            {
                var codigo = qrcode.Replace("#OPCVH#", string.Empty);
                if (!string.IsNullOrEmpty(codigo))
                {
                    OrdemProducaoDTO model = null;
                    if (autoLoadProperty)
                    {
                    	// With ExpedicaoSync off, the order is synced from the server by its code
                    	// before the read below. With it on, the read runs with no connectivity
                    	// test and no sync.
                    	if (!Helpers.Settings.ExpedicaoSync)
                        {
                            await deviceActionService.ShowLoadingAsync(Resources.AppResources.TestConnectivity, false, false);
                            // With no connection the model is still null, so the caller sees the
                            // no-connection toast and then, from ProcessReturn, the not-found
                            // toast.
                            if (!await syncService.TestServerConnectivity())
                            {
                                await deviceActionService.HideLoadingAsync();
                                deviceActionService.Toast(Resources.AppResources.SemConexao, false);
                                return  ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.OrdemProducaoDTO, model));
                            }

                            await deviceActionService.ShowLoadingAsync(Resources.AppResources.SyncOrdemProducao, false, false);

                            await syncService.SyncOrdemProducaoByIdCodigoPedidoCVH(codigo);
                        }

                        model = await serviceOrdemProducao.GetByCodigoPedidoCVH(Convert.ToInt32(authService.EmpresaId), codigo);

                        await deviceActionService.HideLoadingAsync();
                    }
                    return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.OrdemProducaoDTO, model));
                }
            }

            // Only a tag followed by a whole integer matches. '#OP#42' gives id 42, while '#OP#4a'
            // fails TryParse and goes on to the later tests.
            if (qrcode.StartsWith("#OP#") && int.TryParse(qrcode.Replace("#OP#", string.Empty), out int id))
            {
                OrdemProducaoDTO model = null;
                if (autoLoadProperty)
                {
                    // Same flow as the '#OPCVH#' branch, but the sync and the read use the numeric
                    // order id instead of the code.
                    if (!Helpers.Settings.ExpedicaoSync)
                    {
                        await deviceActionService.ShowLoadingAsync(Resources.AppResources.TestConnectivity, false, false);
                        if (!await syncService.TestServerConnectivity())
                        {
                            await deviceActionService.HideLoadingAsync();
                            deviceActionService.Toast(Resources.AppResources.SemConexao, false);
                            return  ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.OrdemProducaoDTO, model));
                        }

                        await deviceActionService.ShowLoadingAsync(Resources.AppResources.SyncOrdemProducao, false, false);

                        await syncService.SyncOrdemProducao(id);
                    }

                    model = await serviceOrdemProducao.GetById(Convert.ToInt32(authService.EmpresaId), id);

                    await deviceActionService.HideLoadingAsync();
                }
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.OrdemProducaoDTO, model));
            }

            // Starting from an empty Atividade means a scan without auto-loading still returns a
            // non-null object and so raises no not-found toast; the later id branches follow the
            // same pattern.
            if (qrcode.StartsWith("#ATV#") && int.TryParse(qrcode.Replace("#ATV#", string.Empty), out int idAtividade))
            {
                var model = new Atividade();
                if (autoLoadProperty)
                    model = await serviceAtividade.GetByIdAsync(idAtividade);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Atividade, model));
            }

            // This multi-part lot label is tested before the plain '#LOTE#<id>' form. A remainder
            // with no '#' splits into one part and drops to that later branch. Trace:
            // '#LOTE#15#ABC#F#7' leaves '15#ABC#F#7', which splits into '15', 'ABC', 'F' and '7'.
            // That gives lot 15 and code 'ABC', and, with more than two parts, employee 7 from the
            // fourth part.
            if (qrcode.StartsWith("#LOTE#") && qrcode.Replace("#LOTE#", "").Split('#').Length > 1)
            {
                var aux = qrcode.Replace("#LOTE#", string.Empty);
                // Convert.ToInt32 throws a FormatException on a non-numeric first part, so this
                // branch cannot fall through the way the TryParse branches do.
                var idLote = Convert.ToInt32(aux.Split('#')[0]);
                var code = aux.Split('#')[1];
                int? idFuncionario = null;
                if (qrcode.Replace("#LOTE#", "").Split('#').Length > 2)
                {
                    // Split parts never contain '#', so these Replace calls leave the part as it
                    // is; the employee id is always read from index 3.
                    var auxIdFunc = aux.Split('#')[3].Replace("#F#", "").Replace("#","");
                    idFuncionario = int.Parse(auxIdFunc);
                }

                // No service is called and the object is never null, so autoLoadProperty has no
                // effect here. The full QR text is kept on the object because ReadQrCodeAsync uses
                // it to detect a label read twice.
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.MovimentoRecipienteQrCode, new MovimentoRecipienteQrCode() { IdLote = idLote, Code = code, IdFuncionario = idFuncionario, QRCode = qrcode }));
            }

            // Same layout as the multi-part lot label, but the first part stays a lot number
            // string instead of an id. For example, '#NLOTE#L09#ABC' gives number 'L09' and code
            // 'ABC', with no employee.
            if (qrcode.StartsWith("#NLOTE#") && qrcode.Replace("#NLOTE#", "").Split('#').Length > 1)
            {
                var aux = qrcode.Replace("#NLOTE#", string.Empty);
                var numeroLote = aux.Split('#')[0];
                var code = aux.Split('#')[1];
                int? idFuncionario = null;
                if (qrcode.Replace("#NLOTE#", "").Split('#').Length > 2)
                {
                    var auxIdFunc = aux.Split('#')[3].Replace("#F#", "").Replace("#", "");
                    idFuncionario = int.Parse(auxIdFunc);
                }

                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.MovimentoRecipienteQrCode, new MovimentoRecipienteQrCode() { NumeroLote = numeroLote, Code = code, IdFuncionario = idFuncionario, QRCode = qrcode }));
            }

            // Reached only by '#LOTE#' text with no further '#' parts, such as '#LOTE#15', and
            // returns that single full lot.
            if (qrcode.StartsWith("#LOTE#") && int.TryParse(qrcode.Replace("#LOTE#", string.Empty), out int idLote2))
            {
                var model = new LoteDTO();
                if (autoLoadProperty)
                    model = await serviceLote.GetFullByIdAsync(idLote2);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.LoteDTO, model));
            }

            // A lot number can match several lots, so this branch returns a sequence under the
            // LotesDTO marker. An empty number after the tag falls through.
            if (qrcode.StartsWith("#NLOTE#")) {
                var nLote = qrcode.Replace("#NLOTE#", string.Empty);
                if (!string.IsNullOrEmpty(nLote)) {
                    IEnumerable<LoteDTO> model = new List<LoteDTO>();

                    if (autoLoadProperty)
                        model = await serviceLote.GetFullByNLoteAsync(nLote);
                    return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.LotesDTO, model));
                }
            }

            // Location ids stay strings and go to the service without parsing. '#LOCSUB#' and
            // '#LOCESP#' have a letter as their fifth character, so they do not start with '#LOC#'
            // and reach their own branches below.
            if (qrcode.StartsWith("#LOC#"))
            {
                var loc = qrcode.Replace("#LOC#", string.Empty);
                if (!string.IsNullOrEmpty(loc))
                {
                    var model = new Localizacao();
                    if (autoLoadProperty)
                        model = await serviceLocalizacao.GetByIdAsync(loc);
                    return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Localizacao, model));
                }
            }

            if (qrcode.StartsWith("#LOCSUB#") && int.TryParse(qrcode.Replace("#LOCSUB#", string.Empty), out int locSub))
            {
                var model = new LocalizacaoSub();
                if (autoLoadProperty)
                    model = await serviceLocalizacaoSub.GetByIdAsync(locSub);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.LocalizacaoSub, model));
            }

            if (qrcode.StartsWith("#LOCESP#") && int.TryParse(qrcode.Replace("#LOCESP#", string.Empty), out int locEsp))
            {
                var model = new LocalizacaoEspecifica();
                if (autoLoadProperty)
                    model = await serviceLocalizacaoEspecifica.GetByIdAsync(locEsp);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.LocalizacaoEspecifica, model));
            }

            if (qrcode.StartsWith("#FUNC#") && int.TryParse(qrcode.Replace("#FUNC#", string.Empty), out int idFunc))
            {
                var model = new Funcionario();
                if (autoLoadProperty)
                    model = await serviceFuncionario.GetByIdAsync(idFunc);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Funcionario, model));
            }

            // Catches any remaining text that carries '#F#' followed by an employee id, wherever
            // the tag sits. The text from the tag to the end is taken and the tag removed:
            // 'X12#F#42' gives '#F#42' and then 42. Anything after the id, as in 'X#F#42#9', fails
            // TryParse and falls through. '#FUNC#' text never contains '#F#', so it cannot land
            // here.
            if (qrcode.Contains("#F#")) {
                var index = qrcode.IndexOf("#F#");
                if (int.TryParse(qrcode.Substring(index, qrcode.Length - index).Replace("#F#", string.Empty), out int idFuncLote)) {
                    var model = new Funcionario();
                    if (autoLoadProperty)
                        model = await serviceFuncionario.GetByIdAsync(idFuncLote);
                    return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Funcionario, model));
                }
            }

            if (qrcode.StartsWith("#MEF#") && int.TryParse(qrcode.Replace("#MEF#", string.Empty), out int idMef))
            {
                var model = new Mef();
                if (autoLoadProperty)
                    model = await serviceMef.GetByIdAsync(idMef);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Mef, model));
            }

            if (qrcode.StartsWith("#MDESCM#") && int.TryParse(qrcode.Replace("#MDESCM#", string.Empty), out int idMotivo))
            {
                var model = new DescarteMotivo();
                if (autoLoadProperty)
                    model = await serviceDescarteMotivo.GetByIdAsync(idMotivo);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.DescarteMotivo, model));
            }

            // '#ALVOAVAL#' differs from '#ALVO#' at the sixth character, so evaluation labels are
            // not taken by this branch.
            if (qrcode.StartsWith("#ALVO#") && int.TryParse(qrcode.Replace("#ALVO#", string.Empty), out int idAlvo))
            {
                var model = new Alvo();
                if (autoLoadProperty)
                    model = await serviceAlvo.GetByIdAsync(idAlvo);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.Alvo, model));

            }

            if (qrcode.StartsWith("#ALVOAVAL#") && int.TryParse(qrcode.Replace("#ALVOAVAL#", string.Empty), out int idAlvoAvaliacao))
            {
                var model = new AlvoAvaliacao();
                if (autoLoadProperty)
                    model = await serviceAlvoAvaliacao.GetByIdAsync(idAlvoAvaliacao);
                return ProcessReturn(deviceActionService, new Tuple<Type, object>(QrCodeTypes.AlvoAvaliacao, model));
            }

            // Reached when no prefix matched, or a matched prefix carried an empty or non-numeric
            // id. The text is already in SequenciaLeitura at this point.
            throw new Exception(Resources.AppResources.QRCodeNaoReconhecido);
        }

        /// <summary>
        /// The tests on result.Item1 are separate ifs, but a pair carries one marker, so one branch
        /// applies. The returned list names the form sections to redraw, and the message stays
        /// empty on success. Errors return their message with a null list, except the already-read
        /// case, which returns an empty list. Any exception is logged and turned into the generic
        /// failure message.
        /// </summary>
        public static async Task<Tuple<string, List<ETableSection>>> ReadQrCodeAsync(this AtividadeLancamentoViewModel atividadeLancamento,
            Tuple<Type, object> result, bool localizacaoDestino = false)
        {
            try
            {
                var toUpdateScreen = new List<ETableSection>();
                var serviceLote = Resolver.Resolve<ILoteService>();
                var serviceProduto = Resolver.Resolve<IProdutoService>();
                var funcionarioService = Resolver.Resolve<IFuncionarioService>();


                string message = "";


                if (result.Item1 == QrCodeTypes.MovimentoRecipienteQrCode)
                {
                    var movimento = (MovimentoRecipienteQrCode)result.Item2;

                    // A label counts as already read if any lot on the form holds its exact text.
                    // The loop below records that text after each applied scan.
                    if (atividadeLancamento.AtividadeLancamentoLotes.Any(i => i.MovimentoRecipienteQrCode.Any(j => j == movimento.QRCode)))
                    {
                        message = Resources.AppResources.MovimentoRecipienteQRCodeJaLido;
                        return new Tuple<string, List<ETableSection>>(message, new List<ETableSection>());
                    }

                    List<LoteDTO> lotes = new List<LoteDTO>();

                    // A label with no lot number is looked up by id and yields one lot. A lot
                    // number can resolve to several lots, and the loop handles each of them.
                    if (string.IsNullOrEmpty(movimento.NumeroLote))
                        lotes.Add(await serviceLote.GetFullByIdAsync(movimento.IdLote));
                    else
                        lotes.AddRange(await serviceLote.GetFullByNLoteAsync(movimento.NumeroLote));

                    foreach (var lote in lotes)
                    {
                        // Returning here keeps every change made to lots handled in earlier passes
                        // of the loop.
                        if (lote == null)
                            return new Tuple<string, List<ETableSection>>(Resources.AppResources.MensagemQRCodeRegistroNaoEncontradoLote, null);

                        // The employee's unit count rises by one on each pass of the loop, so a
                        // label that resolves to two lots adds two units. For example, 3 units
                        // become 4 and the shown text becomes "4".
                        if (movimento.IdFuncionario != null)
                        {
                            var func = await funcionarioService.GetByIdAsync(Convert.ToInt32(movimento.IdFuncionario));
                            if (func != null)
                            {
                                if (atividadeLancamento.AtividadeLancamentoFuncionarios.Any(i => i.IdFuncionario == func.Id))
                                {
                                    atividadeLancamento.AtividadeLancamentoFuncionarios.First(i => i.IdFuncionario == func.Id).Unidades += 1;
                                    atividadeLancamento.AtividadeLancamentoFuncionarios.First(i => i.IdFuncionario == func.Id).UnidadesView = atividadeLancamento.AtividadeLancamentoFuncionarios.First(i => i.IdFuncionario == func.Id).Unidades.ToString();
                                }
                                else
                                {
                                    atividadeLancamento.AtividadeLancamentoFuncionarios.Add(new AtividadeLancamentoFuncionarioViewModel()
                                    {
                                        IdFuncionario = func.Id,
                                        NomeFuncionario = func.Nome,
                                        Funcionario = func,
                                        Unidades = 1,
                                        IsSelected = true
                                    });
                                }
                            }
                            else
                            {
                                return new Tuple<string, List<ETableSection>>(Resources.AppResources.MensagemQRCodeRegistroNaoEncontradoFuncionario, null);
                            }
                        }


                        // A lot seen for the first time is added with both movement counters at
                        // zero, so this label then sets them to one container and its units. The
                        // container product is loaded only when the lot names one.
                        if (atividadeLancamento.AtividadeLancamentoLotes.All(i => i.IdLote != lote.Id))
                            atividadeLancamento.AtividadeLancamentoLotes.Add(new AtividadeLancamentoLoteViewModel()
                            {
                                Lote = lote,
                                IsSelected = true,
                                QuantidadeLote = lote.Quantidade,
                                QuantidadeMovimentoRecipiente = 0,
                                QuantidadeMovimento = 0,
                                Recipiente = lote.IdRecipiente != null ? await serviceProduto.GetByIdAsync(lote.IdRecipiente.Value) : null
                            });

                        // Units per container are the lot entry's quantity divided by its
                        // container quantity, so 120 over 10 gives 12. A container quantity of
                        // zero makes this step throw, and the catch returns the generic failure
                        // message.
                        var unidadesPorRecipiente = Convert.ToInt32(atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).Quantidade / atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).QuantidadeRecipiente);
                        // The running totals are read from the numeric quantities, not from their
                        // display text, which carries a thousands separator.
                        var auxQtdMovimento = Convert.ToInt32(atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).QuantidadeMovimento);
                        var auxQtdMovimentoRecipiente = Convert.ToInt32(atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).QuantidadeMovimentoRecipiente);

                        atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).IsSelected = true;
                        // Each label adds one container and its units to the current totals. With
                        // 24 units and 2 containers before, a 12-unit label gives "36" and "3",
                        // written as current-culture text.
                        atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).QuantidadeMovimentoView = (auxQtdMovimento + unidadesPorRecipiente).ToString(CultureInfo.CurrentCulture);
                        atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).QuantidadeMovimentoRecipienteView = (auxQtdMovimentoRecipiente + 1).ToString(CultureInfo.CurrentCulture);
                        // Recording the label text on the lot is what lets the check above reject
                        // a second scan of it. The form-level list receives the text once for each
                        // lot the label resolves to.
                        atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id).MovimentoRecipienteQrCode.Add(movimento.QRCode);
                        atividadeLancamento.AtividadeLancamentoQrCodes.Add(new AtividadeLancamentoQrCodeViewModel()
                        {
                            QrCode = movimento.QRCode
                        });
                    }

                    toUpdateScreen.Add(ETableSection.Lote);

                }

                if (result.Item1 == QrCodeTypes.Atividade)
                {
                    atividadeLancamento.Atividade = (Atividade)result.Item2;
                    toUpdateScreen.Add(ETableSection.Atividade);
                }

                // For all three location kinds, destination mode sets the single destination id
                // and name. Origin mode toggles membership: scanning a listed location removes it,
                // and scanning a new one adds it. A null lookup result throws on loc.Id and ends
                // in the catch.
                if (result.Item1 == QrCodeTypes.LocalizacaoEspecifica)
                {
                    var loc = (LocalizacaoEspecifica)result.Item2;

                    if (localizacaoDestino)
                    {
                        atividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoEspecifica = loc.Id;
                        atividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoEspecifica = loc.Descricao;
                        toUpdateScreen.Add(ETableSection.LocalizacaoEspecificaDestino);
                    }
                    else
                    {
                        if (atividadeLancamento.Localizacoesespecifica.Any(i => i.Id == loc.Id))
                        {
                            atividadeLancamento.Localizacoesespecifica.RemoveAt(atividadeLancamento.Localizacoesespecifica.IndexOf(atividadeLancamento.Localizacoesespecifica.First(i => i.Id == loc.Id)));
                        }
                        else
                        {
                            atividadeLancamento.Localizacoesespecifica.Add((LocalizacaoEspecifica)result.Item2);
                        }
                        toUpdateScreen.Add(ETableSection.LocalizacaoEspecificaOrigem);
                    }
                }

                if (result.Item1 == QrCodeTypes.LocalizacaoSub)
                {
                    var loc = (LocalizacaoSub)result.Item2;

                    if (localizacaoDestino)
                    {
                        atividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacaoSub = loc.Id;
                        atividadeLancamento.AtividadeLancamentoLocalizacao.LocalizacaoSub = loc.Descricao;
                        toUpdateScreen.Add(ETableSection.LocalizacaoSubDestino);
                    }
                    else
                    {
                        if (atividadeLancamento.Localizacoessub.Any(i => i.Id == loc.Id))
                        {
                            atividadeLancamento.Localizacoessub.RemoveAt(atividadeLancamento.Localizacoessub.IndexOf(atividadeLancamento.Localizacoessub.First(i => i.Id == loc.Id)));
                        }
                        else
                        {
                            atividadeLancamento.Localizacoessub.Add((LocalizacaoSub)result.Item2);
                        }
                        toUpdateScreen.Add(ETableSection.LocalizacaoSubOrigem);
                    }
                }

                if (result.Item1 == QrCodeTypes.Localizacao)
                {
                    var loc = (Localizacao)result.Item2;

                    if (localizacaoDestino)
                    {
                        atividadeLancamento.AtividadeLancamentoLocalizacao.IdLocalizacao = loc.Id;
                        atividadeLancamento.AtividadeLancamentoLocalizacao.Localizacao = loc.Descricao;
                        toUpdateScreen.Add(ETableSection.LocalizacaoDestino);
                    }
                    else
                    {
                        if (atividadeLancamento.Localizacoes.Any(i => i.Id == loc.Id))
                        {
                            atividadeLancamento.Localizacoes.RemoveAt(atividadeLancamento.Localizacoes.IndexOf(atividadeLancamento.Localizacoes.First(i => i.Id == loc.Id)));
                        }
                        else
                        {
                            atividadeLancamento.Localizacoes.Add((Localizacao)result.Item2);
                        }
                        toUpdateScreen.Add(ETableSection.LocalizacaoOrigem);
                    }
                }

                // A known employee is toggled between selected and not selected, not removed,
                // while a new one is added already selected.
                if (result.Item1 == QrCodeTypes.Funcionario)
                {
                    var func = (Funcionario)result.Item2;
                    if (atividadeLancamento.AtividadeLancamentoFuncionarios.Any(i => i.IdFuncionario == func.Id))
                    {
                        var itemParaRemover = atividadeLancamento.AtividadeLancamentoFuncionarios.First(i => i.IdFuncionario == func.Id);
                        itemParaRemover.IsSelected = !itemParaRemover.IsSelected;
                    }
                    else
                    {
                        atividadeLancamento.AtividadeLancamentoFuncionarios.Add(new AtividadeLancamentoFuncionarioViewModel()
                        {
                            Funcionario = func,
                            IsSelected = true
                        });
                    }

                    toUpdateScreen.Add(ETableSection.Funcionario);
                }

                // Same toggle-or-add rule as for employees, applied to the Mef entries.
                if (result.Item1 == QrCodeTypes.Mef)
                {
                    var mef = (Mef)result.Item2;
                    if (atividadeLancamento.AtividadeLancamentoMefs.Any(i => i.IdMef == mef.Id))
                    {
                        var itemParaRemover = atividadeLancamento.AtividadeLancamentoMefs.First(i => i.IdMef == mef.Id);
                        itemParaRemover.IsSelected = !itemParaRemover.IsSelected;
                    }
                    else
                    {
                        atividadeLancamento.AtividadeLancamentoMefs.Add(new AtividadeLancamentoMefViewModel()
                        {
                            Mef = mef,
                            IsSelected = true
                        });
                    }

                    toUpdateScreen.Add(ETableSection.Mef);
                }

                if (result.Item1 == QrCodeTypes.LoteDTO)
                {
                    var lote = (LoteDTO)result.Item2;

                    if (atividadeLancamento.AtividadeLancamentoLotes.Any(i => i.IdLote == lote.Id))
                    {
                        var itemParaRemover = atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id);
                        itemParaRemover.IsSelected = !itemParaRemover.IsSelected;
                    }
                    else
                    {
                        // Unlike the container label path, a whole lot scan starts its movement at
                        // the full lot quantity and container count.
                        atividadeLancamento.AtividadeLancamentoLotes.Add(new AtividadeLancamentoLoteViewModel()
                        {
                            Lote = lote,
                            IsSelected = true,
                            QuantidadeLote = lote.Quantidade,
                            QuantidadeMovimentoRecipiente = lote.QuantidadeRecipiente,
                            QuantidadeMovimento = lote.Quantidade,
                            Recipiente = lote.IdRecipiente != null ? await serviceProduto.GetByIdAsync(lote.IdRecipiente.Value) : null
                        });
                    }

                    toUpdateScreen.Add(ETableSection.Lote);
                }

                // Each lot found by number is toggled or added on its own, with the same rules as
                // a single lot scan.
                if (result.Item1 == QrCodeTypes.LotesDTO)
                {
                    var lotes = (IEnumerable<LoteDTO>)result.Item2;

                    foreach (var lote in lotes)
                    {
                        if (atividadeLancamento.AtividadeLancamentoLotes.Any(i => i.IdLote == lote.Id))
                        {
                            var itemParaRemover = atividadeLancamento.AtividadeLancamentoLotes.First(i => i.IdLote == lote.Id);
                            itemParaRemover.IsSelected = !itemParaRemover.IsSelected;
                        }
                        else
                        {
                            atividadeLancamento.AtividadeLancamentoLotes.Add(new AtividadeLancamentoLoteViewModel()
                            {
                                Lote = lote,
                                IsSelected = true,
                                QuantidadeLote = lote.Quantidade,
                                QuantidadeMovimentoRecipiente = lote.QuantidadeRecipiente,
                                QuantidadeMovimento = lote.Quantidade,
                                Recipiente = lote.IdRecipiente != null ? await serviceProduto.GetByIdAsync(lote.IdRecipiente.Value) : null
                            });
                        }
                    }
                    toUpdateScreen.Add(ETableSection.Lote);
                }

                // Discard reason, target and evaluation each hold one value on the form, so a new
                // scan overwrites the earlier one instead of toggling it.
                if (result.Item1 == QrCodeTypes.DescarteMotivo)
                {
                    var descarte = (DescarteMotivo)result.Item2;
                    atividadeLancamento.DescarteMotivo = descarte.Descricao;
                    atividadeLancamento.IdDescarteMotivo = descarte.Id;

                    toUpdateScreen.Add(ETableSection.DescarteMotivo);

                }

                if (result.Item1 == QrCodeTypes.Alvo)
                {
                    var alvo = (Alvo)result.Item2;
                    atividadeLancamento.Alvo = alvo.Descricao;
                    atividadeLancamento.IdAlvo = alvo.Id;

                    toUpdateScreen.Add(ETableSection.Alvo);

                }

                if (result.Item1 == QrCodeTypes.AlvoAvaliacao)
                {
                    var avaliacao = (AlvoAvaliacao)result.Item2;
                    atividadeLancamento.Avaliacao = avaliacao.Descricao;
                    atividadeLancamento.IdAlvoAvaliacao = avaliacao.Id;

                    toUpdateScreen.Add(ETableSection.Avaliacao);

                }

                if (result.Item1 == QrCodeTypes.Empresa)
                {
                    // The company's code and name are stored as the new company chosen on the
                    // form.
                    var empresa = (Empresa)result.Item2;
                    atividadeLancamento.NovaEmpresa = empresa.Codigo;
                    atividadeLancamento.NovaEmpresaDescricao = empresa.Nome;

                    toUpdateScreen.Add(ETableSection.NovaEmpresa);
                }
                

                return new Tuple<string, List<ETableSection>>(message, toUpdateScreen);

            }
            catch (Exception e)
            {
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
                // The null section list, together with the generic error text, tells the caller
                // nothing was applied.
                return new Tuple<string, List<ETableSection>>(Resources.AppResources.MensagemFalhaInesperada, null);

            }
        }

        /// <summary>
        /// Handles only container movement labels. Any other scan, recognized or not, ends in an
        /// exception. For a movement label it tests connectivity, resolves the lot id and returns
        /// the lot fetched from the server for the current company.
        /// </summary>
        public static async Task<Tuple<Type, object>> ReadQrCodeExpedicao(string qrcode, bool autoLoadProperty = true)
        {
            var serviceLote = Resolver.Resolve<ILoteService>();
            var deviceActionService = Resolver.Resolve<IDeviceActionService>();
            var syncService = Resolver.Resolve<ISyncService>();
            var authService = Resolver.Resolve<IAuthService>();



            // GetObject also records the scan in SequenciaLeitura, and for order labels it may
            // show its own loading indicator and toasts before this method goes on.
            var retorno = await GetObject(qrcode, autoLoadProperty);

            if (retorno.Item1 == typeof(MovimentoRecipienteQrCode))
            {
                var movimento = (MovimentoRecipienteQrCode)retorno.Item2;

                await deviceActionService.ShowLoadingAsync(Resources.AppResources.TestConnectivity, false, false);
                if (!await syncService.TestServerConnectivity())
                {
                    // The toast is queued on the UI thread, and the exception below stops the
                    // caller from using a result.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        deviceActionService.Toast(Resources.AppResources.SemConexao, false);
                    });
                    throw new Exception(Resources.AppResources.SemConexao);
                }

                // The server query uses only IdLote: a label that carries the lot number takes the
                // id of the synced lot with that number, as the entry form reads it.
                if (!string.IsNullOrEmpty(movimento.NumeroLote))
                    movimento.IdLote = (await serviceLote.GetFullByNLoteAsync(movimento.NumeroLote)).FirstOrDefault()?.Id ?? 0;

                // When a lot number matched no synced lot, the id is 0, and that is the id sent to
                // the server.
                var lote = await serviceLote.GetFullByIdAsyncFromAPI(movimento.IdLote, Convert.ToInt32(authService.EmpresaId));
                await deviceActionService.HideLoadingAsync();
                // The marker here is typeof(Lote), not a QrCodeTypes value, so callers must
                // compare against that type.
                return new Tuple<Type, object>(typeof(Lote), lote);
            }



            throw new Exception(Resources.AppResources.QRCodeNaoReconhecido);
        }

        /// <summary>
        /// Every crash from this class is logged under the 'QrCode' category, with the sub-category
        /// the caller supplies.
        /// </summary>
        public static void LogCrash(Exception e, string subCategory)
        {
            Helpers.Crash.Log(e, "QrCode", subCategory);
        }

        /// <summary>
        /// Only awaits the given delegate, so any exception it throws reaches the caller unchanged.
        /// </summary>
        public static async Task CallScanPage(Func<Task> action)
        {
            await action();
        }

    }
}
