/*
 * Extends an activity group with lists of its employee and MEF entries, and adds an extension
 * method that builds this DTO from a base group.
 */
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data.DTO
{
    public class AtividadeGrupoDTO : AtividadeGrupo
    {
        /// <summary>
        /// Both lists start empty, so callers can enumerate them without a null check; Map keeps
        /// them empty because it sets only Id and Descricao.
        /// </summary>
        public AtividadeGrupoDTO()
        {
            this.Funcionarios = new List<AtividadeGrupoFuncionarioDTO>();
            this.Mefs = new List<AtividadeGrupoMefDTO>();
        }

        public IEnumerable<AtividadeGrupoFuncionarioDTO> Funcionarios { get; set; }
        public IEnumerable<AtividadeGrupoMefDTO> Mefs { get; set; }


    }

    public static class AtividadeGrupoDTOHelper
    {

        public static AtividadeGrupoDTO Map(this AtividadeGrupo atividadeGrupo)
        {
            return new AtividadeGrupoDTO
            {
                Id = atividadeGrupo.Id,
                Descricao = atividadeGrupo.Descricao
            };
        }
    }
}
