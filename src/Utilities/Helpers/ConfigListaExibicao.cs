/*
 * Builds display text and text search for several entity lists from per-list configurations of
 * property name, prefix and suffix. Init reads each configuration as JSON from ISettings into a
 * static list, and falls back to built-in defaults when nothing usable is stored. The
 * Get...DescricaoBasedOnSettings methods walk a list in order, read each named property by
 * reflection, and join prefix, value and suffix. The Filter methods split a query on spaces and
 * keep items whose Descricao, after ProcessPropertyToSearch, contains every piece. Init must run
 * first, since the lists start out null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Utilities.Helpers
{
    public static class ConfigListaExibicao
    {
        /// <summary>
        /// Shared lists, one per entity kind, replaced wholesale by Init; the order of entries is
        /// the order of the parts in the built text.
        /// </summary>
        public static List<Models.ConfigListaExibicao> ListaConfigLote;
        public static List<Models.ConfigListaExibicao> ListaConfigPlanejamento;
        public static List<Models.ConfigListaExibicao> ListaConfigAtividadesLancadas;
        public static List<Models.ConfigListaExibicao> ListaConfigOrdemProducao;
        public static List<Models.ConfigListaExibicao> ListaConfigOrdemProducaoProduto;

        /// <summary>
        /// Each of the five sections has its own try, so a failure in one is logged under its own
        /// category and the remaining lists are still loaded.
        /// </summary>
        public static void Init()
        {
            #region Lote
            try
            {
                // The stored value is a JSON array of ConfigListaExibicao; a missing key yields
                // null, which skips parsing.
                var configExibicao = Resolver.Resolve<ISettings>().GetValueOrDefault("Setttings_Lista_LoteDescricaoExibicao", null, null);
                // Assigned before parsing, so a parse failure leaves an empty list instead of the
                // previous one, and that empty list then triggers the defaults below.
                ListaConfigLote = new List<Models.ConfigListaExibicao>();
                if (!string.IsNullOrEmpty(configExibicao))
                {
                    try
                    {
                        ListaConfigLote = JsonConvert.DeserializeObject<List<Models.ConfigListaExibicao>>(configExibicao);
                    }
                    catch (Exception e)
                    {
                        // Malformed JSON is logged here and the list stays empty.
                        Crash.Log(e, "ConfigListaLote1", "");
                    }
                }

                // Reached with an empty list when the setting is absent, malformed, or stores an
                // empty array; any non-empty stored list is used as is, with no defaults merged
                // in.
                if (!ListaConfigLote.Any())
                {
                    // Default Lote layout in output order. Ids and amounts end in " - " so the
                    // next field follows on the same line, other fields end in a line break, and
                    // the last field has no suffix, so the text has no trailing break.
                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Id",
                        PropriedadeSufix = " - ",
                        PropriedadePrefix = "Id: "
                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "NrLote",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Lote: "
                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Produto",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Produto: ",

                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Quantidade",
                        PropriedadeSufix = " - ",
                        PropriedadePrefix = "Quantidade: ",

                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "QuantidadeRecipiente",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Quantidade recipiente: ",
                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Situacao",
                        PropriedadeSufix = " - ",
                        PropriedadePrefix = "Situação: ",
                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Status",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Status: ",

                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "PlantioDataSemana",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Plantio: ",

                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "DataLancamentoSemana",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Lançamento: ",

                    });

                    ListaConfigLote.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "DataEntregaSemana",
                        PropriedadeSufix = "",
                        PropriedadePrefix = "Entrega: ",

                    });
                }
            }
            catch (Exception e)
            {
                // Catches failures outside parsing, such as resolving ISettings.
                Crash.Log(e, "ConfigListaLote2", "");
            }

            #endregion

            #region Planejamento
            try
            {
                // Same load-then-default pattern as the Lote section, with its own settings key
                // and log categories.
                var configExibicao = Resolver.Resolve<ISettings>().GetValueOrDefault("Setttings_Lista_PlanejamentoDescricaoExibicao", null, null);
                ListaConfigPlanejamento = new List<Models.ConfigListaExibicao>();
                if (!string.IsNullOrEmpty(configExibicao))
                {
                    try
                    {
                        ListaConfigPlanejamento = JsonConvert.DeserializeObject<List<Models.ConfigListaExibicao>>(configExibicao);
                    }
                    catch (Exception e)
                    {
                        Crash.Log(e, "ConfigListaPlanejamento1", "");
                    }
                }

                if (!ListaConfigPlanejamento.Any())
                {
                    // Default Planejamento layout: code, activity and date, each on its own line.
                    ListaConfigPlanejamento.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Id",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Código: "
                    });

                    ListaConfigPlanejamento.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Atividade",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Atvidade: "
                    });

                    ListaConfigPlanejamento.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "DataS",
                        PropriedadeSufix = "",
                        PropriedadePrefix = "Data: ",
                    });
                }
            }
            catch (Exception e)
            {
                Crash.Log(e, "ConfigListaPlanejamento2", "");
            }

            #endregion

            #region AtividadeLancada
            try
            {
                // Same load-then-default pattern for launched activities.
                var configExibicao = Resolver.Resolve<ISettings>().GetValueOrDefault("Settings_Lista_AtividadeLancadaDescricaoExibicao", null, null);
                ListaConfigAtividadesLancadas = new List<Models.ConfigListaExibicao>();
                if (!string.IsNullOrEmpty(configExibicao))
                {
                    try
                    {
                        ListaConfigAtividadesLancadas = JsonConvert.DeserializeObject<List<Models.ConfigListaExibicao>>(configExibicao);
                    }
                    catch (Exception e)
                    {
                        Crash.Log(e, "ConfigListaAtividadeLancada1", "");
                    }
                }

                if (!ListaConfigAtividadesLancadas.Any())
                {
                    // A dotted name is resolved one level deep by
                    // GetAtividadeLancadaDescricaoBasedOnSettings; here it reads Descricao of the
                    // Atividade property.
                    ListaConfigAtividadesLancadas.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "Atividade.Descricao",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Atividade: "
                    });

                    ListaConfigAtividadesLancadas.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "HoraInicial",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Hora início: "
                    });

                    ListaConfigAtividadesLancadas.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "HoraFinal",
                        PropriedadeSufix = "",
                        PropriedadePrefix = "Hora término: ",
                    });
                }
            }
            catch (Exception e)
            {
                Crash.Log(e, "ConfigListaAtividadeLancada2", "");
            }

            #endregion

            #region OrdemProducao
            try
            {
                // Same load-then-default pattern for production orders.
                var configExibicao = Resolver.Resolve<ISettings>().GetValueOrDefault("Settings_Lista_OrdemProducaoDescricaoExibicao", null, null);
                ListaConfigOrdemProducao = new List<Models.ConfigListaExibicao>();
                if (!string.IsNullOrEmpty(configExibicao))
                {
                    try
                    {
                        ListaConfigOrdemProducao = JsonConvert.DeserializeObject<List<Models.ConfigListaExibicao>>(configExibicao);
                    }
                    catch (Exception e)
                    {
                        Crash.Log(e, "ConfigListaOrdemProducao1", "");
                    }
                }

                if (!ListaConfigOrdemProducao.Any())
                {
                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "IdOC",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Código OP: "
                    });

                    // Id and name pairs share one line: the id entry ends with " - " and the name
                    // entry has an empty prefix and closes the line.
                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "IdCliente",
                        PropriedadeSufix = " - ",
                        PropriedadePrefix = "Cliente: "
                    });

                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "NomeCliente",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = ""
                    });

                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "IdVendedor",
                        PropriedadeSufix = " - ",
                        PropriedadePrefix = "Vendedor: "
                    });

                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "NomeVendedor",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = ""
                    });

                    ListaConfigOrdemProducao.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "DataEntrega",
                        PropriedadeSufix = "\n\r",
                        PropriedadePrefix = "Entrega:"
                    });
                }
            }
            catch (Exception e)
            {
                Crash.Log(e, "ConfigListaOrdemProducao2", "");
            }

            #endregion

            #region OrdemProducaoProduto
            try
            {
                // Same pattern; the default shows only the product description, with no label.
                var configExibicao = Resolver.Resolve<ISettings>().GetValueOrDefault("Settings_Lista_OrdemProducaoProdutoDescricaoExibicao", null, null);
                ListaConfigOrdemProducaoProduto = new List<Models.ConfigListaExibicao>();
                if (!string.IsNullOrEmpty(configExibicao))
                {
                    try
                    {
                        ListaConfigOrdemProducaoProduto = JsonConvert.DeserializeObject<List<Models.ConfigListaExibicao>>(configExibicao);
                    }
                    catch (Exception e)
                    {
                        Crash.Log(e, "ConfigListaOrdemProducaoProduto1", "");
                    }
                }

                if (!ListaConfigOrdemProducaoProduto.Any())
                {
                    ListaConfigOrdemProducaoProduto.Add(new Models.ConfigListaExibicao
                    {
                        Propriedade = "DescricaoProduto",
                        PropriedadeSufix = "",
                        PropriedadePrefix = ""
                    });
                }
            }
            catch (Exception e)
            {
                Crash.Log(e, "ConfigListaOrdemProducaoProduto2", "");
            }

            #endregion
        }

        #region Lote
        /// <summary>
        /// Builds a lote's display text from ListaConfigLote. Entries that name a property LoteDTO
        /// lacks, or whose value is null, are skipped entirely, prefix and suffix included, so a
        /// missing field leaves no dangling label.
        /// </summary>
        public static string GetLoteDescricaoBasedOnSettings(LoteDTO lote)
        {
            var exibicao = "";
            foreach (var config in ListaConfigLote)
            {
                // GetProperty is case-sensitive and looks only at public properties of the runtime
                // type, so a stored name must match exactly.
                var prop = lote.GetType().GetProperty(config.Propriedade);
                if (prop == null)
                    continue;

                var propVar = prop.GetValue(lote);
                if (propVar == null)
                    continue;

                var prefix = config.PropriedadePrefix;
                // Ensures a space between label and value: a prefix such as "Entrega:" becomes
                // "Entrega: " unless String.CheckLastCharIsSpace returns true for it.
                prefix = String.CheckLastCharIsSpace(prefix) ? prefix : $"{prefix} ";

                //sufixo é uma string adicionada ao fim do conteúdo da propriedade
                var sufix = config.PropriedadeSufix;
                // Settings JSON may hold backslash-n and backslash-r as literal escape text; these
                // replacements turn them into real line-break characters. The defaults already
                // hold real breaks, so nothing changes for them.
                sufix = sufix.Replace(@"\n\r", "\n\r");
                sufix = sufix.Replace(@"\r\n", "\r\n");
                // With the defaults, and prefixes that already end in a space kept as is, Id 5 and
                // NrLote "A1" give "Id: 5 - Lote: A1", then a line break, then the following
                // fields.
                exibicao += $"{prefix}{propVar.ToString()}{sufix}";
            }

            return exibicao;
        }

        /// <summary>
        /// Extension form: keeps lotes whose processed Descricao contains every space-separated
        /// piece of s, so "abc 12" requires both "abc" and "12". Pieces are compared as given, so
        /// they only match if they are already lowercase. s must not be null.
        /// </summary>
        public static IEnumerable<LoteDTO> FilterLoteBasedOnConfig(this IEnumerable<LoteDTO> lotes, string s)
        {
            // Consecutive spaces produce empty pieces. An empty piece is contained in every
            // string, so it filters nothing, and an empty query returns all items.
            var stringPieces = s.Split(new[] { ' ' });
            var final = lotes;
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                // ToList evaluates each step at once, so each piece is applied to the set the
                // previous pieces already narrowed.
                final = final.Where(i => ProcessPropertyToSearch(i.Descricao.RemoveDiacritics()).Contains(pieces)).ToList();
            }
            return final;
        }

        /// <summary>
        /// Same search for view models, matching on the wrapped Lote's Descricao.
        /// </summary>
        public static IEnumerable<AtividadeLancamentoLoteViewModel> FilterLoteBasedOnConfig(IEnumerable<AtividadeLancamentoLoteViewModel> lotes, string s)
        {
            var stringPieces = s.Split(new[] { ' ' });
            // Items without a Lote are dropped first, even when the query is empty.
            var final = lotes.Where(i => i.Lote != null);
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                final =
                    final.Where(i => ProcessPropertyToSearch(i.Lote.Descricao.RemoveDiacritics()).Contains(pieces))
                         .ToList();
            }
            return final;
        }

        /// <summary>
        /// Processes property string, removing the configured property names and lowercasing it
        /// </summary>
        /// <param name="p">String to process</param>
        /// <returns>Processed value</returns>
        public static string ProcessPropertyToSearch(object p)
        {
            // Called for every item in every filter; p must not be null.
            var s = p.ToString();
            // Always uses the Lote configuration, whatever entity is being searched, so any Lote
            // property name such as "Id" or "Status" that appears in the text is removed before
            // matching.
            foreach (var configExibicao in ListaConfigLote)
            {
                // Replace is case-sensitive and runs before lowercasing, so only exact-case
                // occurrences are removed: "Status" goes, "status" stays.
                s = s.Replace(configExibicao.Propriedade, "");
            }
            // Lowercased last, so the result can be compared with a lowercase query.
            var prop = s.ToLower();
            return prop;
        }

        #endregion

        #region Planejamento

        /// <summary>
        /// Same algorithm as the Lote version, over ListaConfigPlanejamento and PlanejamentoDTO.
        /// </summary>
        public static string GetPlanejamentoDescricaoBasedOnSettings(PlanejamentoDTO planejamento)
        {
            var exibicao = "";
            foreach (var config in ListaConfigPlanejamento)
            {
                var prop = planejamento.GetType().GetProperty(config.Propriedade);
                if (prop == null)
                    continue;

                var propVar = prop.GetValue(planejamento);
                if (propVar == null)
                    continue;

                var prefix = config.PropriedadePrefix;
                prefix = String.CheckLastCharIsSpace(prefix) ? prefix : $"{prefix} ";

                //sufixo é uma string adicionada ao fim do conteúdo da propriedade
                var sufix = config.PropriedadeSufix;
                sufix = sufix.Replace(@"\n\r", "\n\r");
                sufix = sufix.Replace(@"\r\n", "\r\n");
                exibicao += $"{prefix}{propVar.ToString()}{sufix}";
            }

            return exibicao;
        }

        /// <summary>
        /// Filters wrapped items by the wrapped PlanejamentoDTO's Descricao, piece by piece as in
        /// FilterLoteBasedOnConfig.
        /// </summary>
        public static IEnumerable<SelectableItemWrapper<PlanejamentoDTO>> FilterPlanejamentoBasedOnConfig(IEnumerable<SelectableItemWrapper<PlanejamentoDTO>> planning, string s)
        {
            var stringPieces = s.Split(new[] { ' ' });
            var final = planning;
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                final = final.Where(i => ProcessPropertyToSearch(i.Item.Descricao.RemoveDiacritics()).Contains(pieces)).ToList();
            }
            return final;
        }

        #endregion

        #region AtividadeLancada

        /// <summary>
        /// Like the Lote version, except that a property name containing a dot reads a nested
        /// value.
        /// </summary>
        public static string GetAtividadeLancadaDescricaoBasedOnSettings(AtividadeLancamentoListItemDTO atividade)
        {
            var exibicao = "";
            foreach (var config in ListaConfigAtividadesLancadas)
            {
                PropertyInfo prop;
                object propVar;
                // Only the first two segments are used. "Atividade.Descricao" reads Atividade,
                // then its Descricao. A null parent or an unknown name at either level skips the
                // entry through the null-conditional chain.
                if (config.Propriedade.Contains("."))
                {
                    var propertysplited = config.Propriedade.Split('.');
                    var parent = atividade.GetType().GetProperty(propertysplited[0])?.GetValue(atividade);
                    prop = parent?.GetType().GetProperty(propertysplited[1]);
                    propVar = prop?.GetValue(parent);
                    if (propVar == null)
                        continue;
                }
                else
                {
                    prop = atividade.GetType().GetProperty(config.Propriedade);
                    if (prop == null)
                        continue;

                    propVar = prop.GetValue(atividade);
                    if (propVar == null)
                        continue;
                }


                var prefix = config.PropriedadePrefix;
                prefix = String.CheckLastCharIsSpace(prefix) ? prefix : $"{prefix} ";

                //sufixo é uma string adicionada ao fim do conteúdo da propriedade
                var sufix = config.PropriedadeSufix;
                sufix = sufix.Replace(@"\n\r", "\n\r");
                sufix = sufix.Replace(@"\r\n", "\r\n");
                exibicao += $"{prefix}{propVar.ToString()}{sufix}";
            }

            return exibicao;
        }

        /// <summary>
        /// Same word-by-word search over the Descricao of launched activities.
        /// </summary>
        public static IEnumerable<AtividadeLancamentoListItemDTO> FilterAtividadeLancadaBasedOnConfig(IEnumerable<AtividadeLancamentoListItemDTO> atividadeLancadas, string s)
        {
            var stringPieces = s.Split(new[] { ' ' });
            var final = atividadeLancadas;
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                final = final.Where(i => ProcessPropertyToSearch(i.Descricao.RemoveDiacritics()).Contains(pieces)).ToList();
            }
            return final;
        }

        #endregion

        #region OrdemProducao

        /// <summary>
        /// Same algorithm over ListaConfigOrdemProducao. With the defaults, a missing client or
        /// seller field simply drops its part of the line.
        /// </summary>
        public static string GetOrdemProducaoDescricaoBasedOnSettings(OrdemProducaoDTO ordemProducao)
        {
            var exibicao = "";
            foreach (var config in ListaConfigOrdemProducao)
            {
                var prop = ordemProducao.GetType().GetProperty(config.Propriedade);
                if (prop == null)
                    continue;

                var propVar = prop.GetValue(ordemProducao);
                if (propVar == null)
                    continue;

                var prefix = config.PropriedadePrefix;
                prefix = String.CheckLastCharIsSpace(prefix) ? prefix : $"{prefix} ";

                //sufixo é uma string adicionada ao fim do conteúdo da propriedade
                var sufix = config.PropriedadeSufix;
                sufix = sufix.Replace(@"\n\r", "\n\r");
                sufix = sufix.Replace(@"\r\n", "\r\n");
                exibicao += $"{prefix}{propVar.ToString()}{sufix}";
            }

            return exibicao;
        }

        /// <summary>
        /// Uses ListaConfigOrdemProducaoProduto, which by default renders only DescricaoProduto.
        /// </summary>
        public static string GetOrdemProducaoProdutoDescricaoBasedOnSettings(OrdemProducaoProdutoDTO ordemProducaoProduto)
        {
            var exibicao = "";
            foreach (var config in ListaConfigOrdemProducaoProduto)
            {
                var prop = ordemProducaoProduto.GetType().GetProperty(config.Propriedade);
                if (prop == null)
                    continue;

                var propVar = prop.GetValue(ordemProducaoProduto);
                if (propVar == null)
                    continue;

                var prefix = config.PropriedadePrefix;
                prefix = String.CheckLastCharIsSpace(prefix) ? prefix : $"{prefix} ";

                //sufixo é uma string adicionada ao fim do conteúdo da propriedade
                var sufix = config.PropriedadeSufix;
                sufix = sufix.Replace(@"\n\r", "\n\r");
                sufix = sufix.Replace(@"\r\n", "\r\n");
                exibicao += $"{prefix}{propVar.ToString()}{sufix}";
            }

            return exibicao;
        }

        /// <summary>
        /// Same word-by-word search over production orders.
        /// </summary>
        public static IEnumerable<OrdemProducaoDTO> FilterOrdemProducaoBasedOnConfig(IEnumerable<OrdemProducaoDTO> ordemProducaos, string s)
        {
            var stringPieces = s.Split(new[] { ' ' });
            var final = ordemProducaos;
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                final = final.Where(i => ProcessPropertyToSearch(i.Descricao.RemoveDiacritics()).Contains(pieces)).ToList();
            }
            return final;
        }

        #endregion

        /// <summary>
        /// Generic search for any IEntityDescricao. Unlike the typed filters, it also runs
        /// RemoveDiacritics and ToLower on each piece, so the query may be typed in any case.
        /// </summary>
        public static IEnumerable<T> FilterBase<T>(IEnumerable<T> entities, string s) where T : IEntityDescricao
        {
            var stringPieces = s.Split(new[] { ' ' });
            var final = entities;
            foreach (var piece in stringPieces)
            {
                var pieces = piece.Trim();
                // Descricao is lowercased before ProcessPropertyToSearch, so that method's
                // case-sensitive removal finds nothing for capitalised names such as "Id".
                final = final.Where(i => ProcessPropertyToSearch(i.Descricao.RemoveDiacritics().ToLower()).Contains(pieces.RemoveDiacritics().ToLower())).ToList();
            }
            return final;
        }
    }
}
