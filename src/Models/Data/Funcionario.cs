/*
 * Maps an employee to the "funcionarios" table. Descricao is an unstored alias for Nome, and the
 * permissions list is carried in memory only. The constructor gives every new employee the Normal
 * access level.
 */
using FENLEVIA.App.Abstractions;
using FENLEVIA.App.Enums;
using SQLite;
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data
{
    [Table("funcionarios")]
    public class Funcionario : IEntityId<int>, IEntityDescricao
    {
        public Funcionario()
        {
            // Sets a default so a new or partly filled employee never has an unset access level.
            NivelAcesso = NivelAcesso.Normal;
        }

        /// <inheritdoc />
        [Ignore]
        public string Descricao
        {
            get => Nome;
            set => Nome = value;
        }

        public string Nome { get; set; }

        public string Email { get; set; }

        public string Senha { get; set; }

        public int Empresa { get; set; }

        public NivelAcesso NivelAcesso { get; set; }

        /// <summary>
        /// The three fields below stay null when the server does not send them.
        /// </summary>
        public TipoFuncionario? TipoFuncionario { get; set; }

        public TipoRemuneracao? TipoRemuneracao { get; set; }

        public bool? RegistroPonto { get; set; }

        /// <summary>
        /// Ignored by SQLite, so these permissions are not saved with the employee. Permissao rows
        /// hold them separately, keyed by IdFuncionario.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<Permissao> Permissoes { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public int Id { get; set; }
    }
}
