/*
 * Maps the atividade_funcionarios SQLite table, linking an IdAtividade number to an IdFuncionario
 * number, one row per link.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Funcionario vinculado a uma atividade
    /// </summary>
    [Table("atividade_funcionarios")]
    public class AtividadeFuncionario : IEntityId<string>
    {
        public AtividadeFuncionario()
        {
            // Each new instance gets its own GUID text key, so a link can be inserted without
            // assigning an id first.
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Indexed so that queries filtering by IdAtividade can use the index instead of scanning
        /// every link.
        /// </summary>
        [Indexed]
        public int IdAtividade { get; set; }

        public int IdFuncionario { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
