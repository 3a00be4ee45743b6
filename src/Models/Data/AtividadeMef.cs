/*
 * Maps the atividades_mefs SQLite table, linking an IdAtividade number to an IdMef number under a
 * generated text key.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Mef vinculado a uma atividade
    /// </summary>
    [Table("atividades_mefs")]
    public class AtividadeMef : IEntityId<string>
    {
        public AtividadeMef()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Indexed so that queries filtering by IdAtividade can find all of its linked mefs through
        /// the index.
        /// </summary>
        [Indexed]
        public int IdAtividade { get; set; }
        public int IdMef { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
