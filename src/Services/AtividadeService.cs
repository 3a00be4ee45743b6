/*
 * Keeps activities in two places. The local repository handles every read, write and Populate. The
 * API service is called only by GetListFromApi. Every method passes its arguments straight to one
 * of the two and returns that call's task, except Populate, which awaits two repository calls in
 * turn. GetListFromApi returns the same Atividade type that Populate stores, so a server list can
 * replace the local table.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Activities, cached locally and refreshed from the "atividades" API route. Queries can be
    /// filtered by standard activity type.
    /// </summary>
    public class AtividadeService : IAtividadeService
    {
        private readonly IAtividadeRepository _atividadeRepository;
        private readonly IApiService _apiService;

        public AtividadeService(IAtividadeRepository atividadeRepository, IApiService apiService)
        {
            _atividadeRepository = atividadeRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Atividade model)
        {
            return _atividadeRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Atividade model)
        {
            return _atividadeRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Atividade model)
        {
            return _atividadeRepository.UpsertAsync(model);
        }

        /// <summary>
        /// The key here is an int, as for cycles, while product links and custom columns use string
        /// keys.
        /// </summary>
        public Task<Atividade> GetByIdAsync(int id)
        {
            return _atividadeRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Atividade model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Atividade> localList, IEnumerable<Atividade> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored activities and inserts the given list; an empty list leaves the table
        /// empty.
        /// </summary>
        public async Task Populate(IEnumerable<Atividade> list)
        {
            // The calls are awaited in turn, so the insert starts only after the clear has
            // finished. If DeleteAllAsync throws, InsertAllAsync never runs and the stored rows
            // stay.
            await _atividadeRepository.DeleteAllAsync();
            await _atividadeRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// The filtering by standard type happens in the repository; this method only forwards the
        /// enum value.
        /// </summary>
        public Task<IEnumerable<Atividade>> GetAllByAtividadePadraoAsync(AtividadePadrao atividadePadrao)
        {
            return _atividadeRepository.GetAllByAtividadePadraoAsync(atividadePadrao);
        }

        public Task<IEnumerable<Atividade>> GetAllAsync()
        {
            return _atividadeRepository.GetAllAsync();
        }

        public Task<IEnumerable<Atividade>> GetListFromApi(int? top = null, int? page = null)
        {
            // Null for top or page is passed on as null.
            return _apiService.GetListFromApi<Atividade>("atividades", top, page);
        }
    }
}
