/*
 * Maps the atividades_grupo_mefs SQLite table, linking an IdGrupoAtividade number to an IdMef
 * number, one row per link.
 */
using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Mef vinculado a um grupo de atividade
    /// </summary>
    [Table("atividades_grupo_mefs")]
    public class AtividadeGrupoMef : IEntityId<string>
    {
        public AtividadeGrupoMef()
        {
            // A new GUID text is the key, so each link is unique without assigning an id first.
            Id = Guid.NewGuid().ToString();
        }

        [Indexed]
        public int IdGrupoAtividade { get; set; }

        public int IdMef { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
