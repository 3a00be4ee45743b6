/*
 * Maps a product to the "produtos" table. InativoEmpresa stores, as JSON text, the ids of the
 * companies where the product is inactive. InativoEmpresaList parses that text on every read, and
 * any parse error is sent to the crash log.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Utilities.Helpers;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FENLEVIA.App.Models.Data
{
    [Table("produtos")]
    public class Produto : IEntityId<int>, IEntityDescricao, Abstractions.Services.ICrash
    {
        public string Codigo { get; set; }

        /// <summary>
        /// Indexed so that searches by description can use the index.
        /// </summary>
        [Indexed]
        public string Descricao { get; set; }

        [Indexed]
        public TipoProduto TipoNovo { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }

        public int? Capacidade { get; set; }

        public string Unidade { get; set; }

        public string DataAlteracao { get; set; }

        public string InativoEmpresa { get; set; }

        public int? Planti_IdGrupoProdutoComercial { get; set; }

        /// <summary>
        /// Not cached, so each read parses again. For example, "[3,7]" yields 3 and 7, and null or
        /// empty text yields an empty list. Invalid JSON is logged under the getter's method name
        /// and also yields an empty list.
        /// </summary>
        public List<int> InativoEmpresaList
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(InativoEmpresa) ? new List<int>() : JsonConvert.DeserializeObject<List<int>>(InativoEmpresa);
                }
                catch (Exception e)
                {
                    LogCrash(e, MethodBase.GetCurrentMethod().Name);
                    return new List<int>();
                }
            }
        }

        /// <summary>
        /// Logs under the runtime type name, so a subclass reports its own name.
        /// </summary>
        public void LogCrash(Exception e, string subCategory) => Crash.Log(e, GetType().Name, subCategory);
    }
}
