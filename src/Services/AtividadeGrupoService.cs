/*
 * Manages AtividadeGrupo records: storage goes to the repository, remote lists come from
 * IApiService, and GetFullByIdAsync builds a group DTO together with its Funcionarios and Mefs
 * lists from two other services. That method reads the group first and queries the child services
 * by the mapped DTO's Id only when the group exists. A missing id therefore returns null without
 * touching the child services. Populate replaces the whole local table with a downloaded list.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class AtividadeGrupoService : IAtividadeGrupoService
    {
        private readonly IAtividadeGrupoRepository _atividadeGrupoRepository;
        private readonly IApiService _apiService;
        /// <summary>
        /// This and the next field are child lookups used only by GetFullByIdAsync.
        /// </summary>
        private readonly IAtividadeGrupoFuncionarioService _atividadeGrupoFuncionarioService;
        private readonly IAtividadeGrupoMefService _atividadeGrupoMefService;

        public AtividadeGrupoService(
            IAtividadeGrupoRepository atividadeGrupoRepository,
            IAtividadeGrupoFuncionarioService atividadeGrupoFuncionarioService,
            IAtividadeGrupoMefService atividadeGrupoMefService,
            IApiService apiService
        )
        {
            _atividadeGrupoRepository = atividadeGrupoRepository;
            _atividadeGrupoFuncionarioService = atividadeGrupoFuncionarioService;
            _atividadeGrupoMefService = atividadeGrupoMefService;
            _apiService = apiService;
        }

        public Task InsertAsync(AtividadeGrupo model)
        {
            return _atividadeGrupoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeGrupo model)
        {
            return _atividadeGrupoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeGrupo model)
        {
            return _atividadeGrupoRepository.UpsertAsync(model);
        }

        public Task<AtividadeGrupo> GetByIdAsync(string id)
        {
            return _atividadeGrupoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeGrupo model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeGrupo> localList, IEnumerable<AtividadeGrupo> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the delete and then the insert, so the table holds exactly the given list
        /// afterwards. If the insert throws, the delete step has already run.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeGrupo> list)
        {
            await _atividadeGrupoRepository.DeleteAllAsync();
            await _atividadeGrupoRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Reads .Result on the repository and child-service tasks, so all the work finishes on the
        /// calling thread before a task is returned. The returned Task is always already completed.
        /// </summary>
        public Task<AtividadeGrupoDTO> GetFullByIdAsync(string id)
        {
            var atividadeGrupo = _atividadeGrupoRepository.GetByIdAsync(id).Result;

            if (atividadeGrupo != null)
            {
                // Copies the entity's fields into a DTO; the child lists are filled just below.
                var atividadeGrupoFull = AtividadeGrupoDTOHelper.Map(atividadeGrupo);
                // If the child service returns a null task, or a task whose result is null, the
                // property gets an empty list instead. For example, a group with no Funcionarios
                // rows still ends with an empty, non-null Funcionarios list, so callers can
                // iterate it directly.
                atividadeGrupoFull.Funcionarios = _atividadeGrupoFuncionarioService.GetAllByAtividadeGrupoAsync(atividadeGrupoFull.Id)?.Result ?? new List<AtividadeGrupoFuncionarioDTO>();
                atividadeGrupoFull.Mefs = _atividadeGrupoMefService.GetAllByAtividadeGrupoAsync(atividadeGrupoFull.Id)?.Result ?? new List<AtividadeGrupoMefDTO>();

                return Task.FromResult(atividadeGrupoFull);
            }

            // An unknown id yields a completed task holding null, not an exception.
            return Task.FromResult((AtividadeGrupoDTO)null);
        }

        public Task<IEnumerable<AtividadeGrupo>> GetAllAsync()
        {
            return _atividadeGrupoRepository.GetAllAsync();
        }

        public Task<IEnumerable<AtividadeGrupo>> GetListFromApi(int? top = default, int? page = default)
        {
            // top and page are passed through as given, null when omitted.
            return _apiService.GetListFromApi<AtividadeGrupo>("atividades/grupos", top, page);
        }
    }
}
