/*
 * Sends single-row reads and writes to IAtividadeFuncionarioRepository and the paged download to
 * IApiService. Populate replaces every stored link with a downloaded list. GetAllByAtividadeAsync
 * returns DTO rows built by the repository instead of the stored type. Unlike the target services,
 * ids here are strings. The service holds no state besides its two dependencies.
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
    /// <summary>
    /// Workers linked to each activity, cached locally and refreshed from the
    /// "atividades/funcionarios" API route.
    /// </summary>
    public class AtividadeFuncionarioService : IAtividadeFuncionarioService
    {
        private readonly IAtividadeFuncionarioRepository _atividadeFuncionarioRepository;
        private readonly IApiService _apiService;

        public AtividadeFuncionarioService(IAtividadeFuncionarioRepository atividadeFuncionarioRepository, IApiService apiService)
        {
            _atividadeFuncionarioRepository = atividadeFuncionarioRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(AtividadeFuncionario model)
        {
            return _atividadeFuncionarioRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeFuncionario model)
        {
            return _atividadeFuncionarioRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeFuncionario model)
        {
            return _atividadeFuncionarioRepository.UpsertAsync(model);
        }

        public Task<AtividadeFuncionario> GetByIdAsync(string id)
        {
            // The key is a string, matching the link rows, not an int as in the target services.
            return _atividadeFuncionarioRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeFuncionario model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeFuncionario> localList, IEnumerable<AtividadeFuncionario> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored links and inserts the given list, so links left out of the list are
        /// not kept.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeFuncionario> list)
        {
            // The clear is awaited before the insert so it cannot remove the new links. An empty
            // list clears every link.
            await _atividadeFuncionarioRepository.DeleteAllAsync();
            await _atividadeFuncionarioRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AtividadeFuncionario>> GetAllAsync()
        {
            return _atividadeFuncionarioRepository.GetAllAsync();
        }

        public Task<IEnumerable<AtividadeFuncionarioDTO>> GetAllByAtividadeAsync(int idAtividade)
        {
            // The repository does the filtering by activity and builds the DTO rows; the id is
            // passed through unchanged.
            return _atividadeFuncionarioRepository.GetAllByAtividadeAsync(idAtividade);
        }

        public Task<IEnumerable<AtividadeFuncionario>> GetListFromApi(int? top = null, int? page = null)
        {
            // top and page go to the API client unchanged. The links come back without being
            // stored.
            return _apiService.GetListFromApi<AtividadeFuncionario>("atividades/funcionarios", top, page);
        }
    }
}
