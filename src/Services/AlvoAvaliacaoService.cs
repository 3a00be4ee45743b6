/*
 * Passes reads and single-row writes straight to IAlvoAvaliacaoRepository, and list downloads to
 * IApiService. Populate joins the two by replacing the whole local table with a downloaded list.
 * The service keeps no state besides its two injected dependencies, so every call goes afresh to
 * the repository or the API. Fetching from the API stores nothing; the result only reaches the
 * local table when a caller hands it to Populate.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Evaluations of the targets, cached locally and refreshed from the "alvos/avaliacoes" API
    /// route. Queries can be filtered by target.
    /// </summary>
    public class AlvoAvaliacaoService : IAlvoAvaliacaoService
    {
        private readonly IAlvoAvaliacaoRepository _alvoAvaliacaoRepository;
        private readonly IApiService _apiService;

        public AlvoAvaliacaoService(IAlvoAvaliacaoRepository alvoAvaliacaoRepository, IApiService apiService)
        {
            _alvoAvaliacaoRepository = alvoAvaliacaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(AlvoAvaliacao model)
        {
            return _alvoAvaliacaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AlvoAvaliacao model)
        {
            return _alvoAvaliacaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AlvoAvaliacao model)
        {
            return _alvoAvaliacaoRepository.UpsertAsync(model);
        }

        public Task<AlvoAvaliacao> GetByIdAsync(int id)
        {
            return _alvoAvaliacaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AlvoAvaliacao model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<AlvoAvaliacao> localList, IEnumerable<AlvoAvaliacao> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored evaluations of every target and inserts the given list.
        /// </summary>
        public async Task Populate(IEnumerable<AlvoAvaliacao> list)
        {
            // The clear is awaited before the insert starts. In the reverse order the clear would
            // also wipe the rows just inserted. An empty list leaves the table empty.
            await _alvoAvaliacaoRepository.DeleteAllAsync();
            await _alvoAvaliacaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AlvoAvaliacao>> GetAllByIdAlvoAsync(int idAlvo)
        {
            // Filtering by target happens in the repository query, not here; idAlvo is passed
            // through unchanged.
            return _alvoAvaliacaoRepository.GetAllByAlvoAsync(idAlvo);
        }

        public Task<IEnumerable<AlvoAvaliacao>> GetAllAsync()
        {
            return _alvoAvaliacaoRepository.GetAllAsync();
        }

        public Task<IEnumerable<AlvoAvaliacao>> GetListFromApi(int? top = null, int? page = null)
        {
            // The route, top and page go to the API client unchanged, nulls included. The list
            // that comes back is not saved locally.
            return _apiService.GetListFromApi<AlvoAvaliacao>("alvos/avaliacoes", top, page);
        }
    }
}
