/*
 * Maps the atividade_grupo SQLite table, holding an IdGrupo number and a description under a text
 * key.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Grupo de atividade
    /// </summary>
    [Table("atividade_grupo")]
    public class AtividadeGrupo : IEntityId<string>, IEntityDescricao
    {
        public AtividadeGrupo()
        {
            // Creates a fresh GUID text as the key, so rows built in the app never share a key.
            Id = Guid.NewGuid().ToString();
        }

        public int IdGrupo { get; set; }

        public string Descricao { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
