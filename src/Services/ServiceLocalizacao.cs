/*
 * Wraps location records in the same pattern as the other data services. Local reads and writes go
 * to the location repository, remote pages come from the localizacoes route through the API
 * service, and Populate rebuilds the local set from a supplied list. Unlike the int-keyed
 * services, locations are looked up by a string id.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class ServiceLocalizacao : IServiceLocalizacao
    {
        private readonly ILocalizacaoRepository _localizacaoRepository;
        private readonly IApiService _apiService;

        public ServiceLocalizacao(ILocalizacaoRepository localizacaoRepository, IApiService apiService)
        {
            _localizacaoRepository = localizacaoRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(Localizacao model)
        {
            return _localizacaoRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Localizacao model)
        {
            return _localizacaoRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Localizacao model)
        {
            return _localizacaoRepository.UpsertAsync(model);
        }

        /// <summary>
        /// The string id is handed to the repository as is; nothing here trims it or checks it for
        /// null.
        /// </summary>
        public Task<Localizacao> GetByIdAsync(string id)
        {
            return _localizacaoRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Localizacao model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Localizacao> localList, IEnumerable<Localizacao> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The delete runs first and finishes before any insert starts, which keeps the new rows
        /// out of the clear.
        /// </summary>
        public async Task Populate(IEnumerable<Localizacao> list)
        {
            await _localizacaoRepository.DeleteAllAsync();
            await _localizacaoRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<Localizacao>> GetAllAsync()
        {
            return _localizacaoRepository.GetAllAsync();
        }

        /// <summary>
        /// Paging values are not checked here; top and page reach IApiService untouched.
        /// </summary>
        public Task<IEnumerable<Localizacao>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Localizacao>("localizacoes", top, page);
        }
    }
}
