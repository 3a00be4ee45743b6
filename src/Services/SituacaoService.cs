/*
 * Provides situation records to the app. Local reads and writes pass to the situation repository,
 * and remote pages are fetched from the situacoes route through the API service. Populate is the
 * bulk path, replacing the stored set with a given list, while the other members handle one record
 * or all records without change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Services
{
    public class SituacaoService : ISituacaoService
    {
        private readonly ISituacaoRepository _situacaoRepository;
        private readonly IApiService _apiService;

        public SituacaoService(ISituacaoRepository situacaoRepository, IApiService apiService)
        {
            _situacaoRepository = situacaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Situacao model)
        {
            return _situacaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Situacao model)
        {
            return _situacaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Situacao model)
        {
            return _situacaoRepository.UpsertAsync(model);
        }

        public Task<Situacao> GetByIdAsync(int id)
        {
            return _situacaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Situacao model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Situacao> localList, IEnumerable<Situacao> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Awaiting DeleteAllAsync before InsertAllAsync makes the clear finish first; in the
        /// reverse order it would run over the rows just added.
        /// </summary>
        public async Task Populate(IEnumerable<Situacao> list)
        {
            await _situacaoRepository.DeleteAllAsync();
            await _situacaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Situacao>> GetAllAsync()
        {
            return _situacaoRepository.GetAllAsync();
        }

        /// <summary>
        /// Paging values are not validated here; top and page, null included, reach IApiService
        /// untouched.
        /// </summary>
        public Task<IEnumerable<Situacao>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Situacao>("situacoes", top, page);
        }
    }
}
