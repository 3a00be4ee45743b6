/*
 * Manages planning records: CRUD and full-table replacement go to the local repository, and
 * GetListFromApi pulls pages from the "planejamento" endpoint. The three "Full" queries return
 * PlanejamentoDTO projections that the repository builds. The repository also applies their date
 * conditions, and this service passes the results through unchanged.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class PlanejamentoService : IPlanejamentoService
    {
        private readonly IPlanejamentoRepository _planejamentoRepository;
        private readonly IApiService _apiService;

        public PlanejamentoService(IPlanejamentoRepository planejamentoRepository, IApiService apiService)
        {
            _planejamentoRepository = planejamentoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Planejamento model)
        {
            return _planejamentoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Planejamento model)
        {
            return _planejamentoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Planejamento model)
        {
            return _planejamentoRepository.UpsertAsync(model);
        }

        /// <summary>
        /// Keyed by int, unlike the production order service in this namespace, which looks up by
        /// string id.
        /// </summary>
        public Task<Planejamento> GetByIdAsync(int id)
        {
            return _planejamentoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Planejamento model)
        {
            // Deletes by passing the whole model to the repository, not by a key.
            return _planejamentoRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<Planejamento> localList, IEnumerable<Planejamento> list)
        {
            throw new NotSupportedException();
        }

        public async Task Populate(IEnumerable<Planejamento> list)
        {
            // The table is emptied first, so Populate leaves only the given list stored; an empty
            // list leaves the table empty.
            await _planejamentoRepository.DeleteAllAsync();
            await _planejamentoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Planejamento>> GetAllAsync()
        {
            return _planejamentoRepository.GetAllAsync();
        }

        public Task<IEnumerable<Planejamento>> GetListFromApi(int? top = null, int? page = null)
        {
            // top and page go to the API service as given; when they are null, the API service
            // decides how to handle them.
            return _apiService.GetListFromApi<Planejamento>("planejamento", top, page);
        }

        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullAsync()
        {
            return _planejamentoRepository.GetAllFullAsync();
        }

        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateTodayAsync()
        {
            // The repository query, not this method, decides which dates count as today.
            return _planejamentoRepository.GetAllFullDateTodayAsync();
        }

        public Task<IEnumerable<PlanejamentoDTO>> GetAllFullDateBeforeTodayAsync()
        {
            // Same pass-through as above; the date condition lives in the repository.
            return _planejamentoRepository.GetAllFullDateBeforeTodayAsync();
        }
    }
}
