/*
 * Maps the atividade_grupo_funcionarios SQLite table, linking an IdGrupoAtividade number to an
 * IdFuncionario number under a generated text key.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Funcionario vinculado a um grupo de atividade
    /// </summary>
    [Table("atividade_grupo_funcionarios")]
    public class AtividadeGrupoFuncionario : IEntityId<string>
    {
        public AtividadeGrupoFuncionario()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Indexed so that queries filtering by IdGrupoAtividade can find all of its linked rows
        /// through the index.
        /// </summary>
        [Indexed]
        public int IdGrupoAtividade { get; set; }

        public int IdFuncionario { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
