/*
 * Maps which product and quantity an activity type uses for a main product, optionally per stage,
 * to the "produtos_poratividade" table. Each row gets a GUID key. InativoEmpresa holds, as JSON
 * text, the ids of the companies where the row is inactive. InativoEmpresaList parses that text on
 * every read and logs failures.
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
    [Table("produtos_poratividade")]
    public class ProdutoPorAtividade : IEntityId<string>, Abstractions.Services.ICrash
    {
        public ProdutoPorAtividade()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// IdProduto, IdProdutoPrincipal and TipoAtividade are each indexed for lookups by product,
        /// main product or activity type.
        /// </summary>
        [Indexed]
        public int IdProduto { get; set; }

        [Indexed]
        public int IdProdutoPrincipal { get; set; }

        public decimal Quantidade { get; set; }

        [Indexed]
        public AtividadePadrao TipoAtividade { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Nullable, so a row can apply without naming a stage.
        /// </summary>
        public int? IdEstagio { get; set; }

        public string DataAlteracao { get; set; }

        public string InativoEmpresa { get; set; }

        /// <summary>
        /// Parsed on each read, with no caching. For example, "[2,5]" yields 2 and 5, and null or
        /// empty text yields an empty list. Invalid JSON is logged under the getter's name and also
        /// yields an empty list.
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
        public void LogCrash(Exception e, string subCategory) => Crash.Log(e, GetType().Name, subCategory);
    }
}
