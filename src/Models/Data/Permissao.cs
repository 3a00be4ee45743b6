/*
 * Maps a single permission flag for one employee and one reference to the "permissoes" table. Each
 * row gets a GUID key.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    [Table("permissoes")]
    public class Permissao : IEntityId<string>
    {
        /// <summary>
        /// Uses the int type of Funcionario.Id. It is not indexed, so loading one employee's
        /// permissions scans the table.
        /// </summary>
        public int IdFuncionario { get; set; }
        public string Referencia { get; set; }

        /// <summary>
        /// 0 - Negado
        /// 1 - Autorizado
        /// </summary>
        public bool Valor { get; set; }

        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }

        public Permissao()
        {
            Id = Guid.NewGuid().ToString();
        }
    }
}
