using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// Custom columns of the activities, cached locally and refreshed from the
    /// "atividades/colunaspersonalizadas" API route. Queries can be filtered by activity.
    /// </summary>
    public class ColunasPersonalizadasService : IColunasPersonalizadasService
    {
        private readonly IColunasPersonalizadasRepository _colunasPersonalizadasRepository;
        private readonly IApiService _apiService;

        public ColunasPersonalizadasService(IColunasPersonalizadasRepository colunasPersonalizadasRepository, IApiService apiService)
        {
            _colunasPersonalizadasRepository = colunasPersonalizadasRepository;
            _apiService = apiService;
        }

        public Task InsertAsync(ColunasPersonalizadas model)
        {
            return _colunasPersonalizadasRepository.InsertAsync(model);
        }

        public Task UpdateAsync(ColunasPersonalizadas model)
        {
            return _colunasPersonalizadasRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(ColunasPersonalizadas model)
        {
            return _colunasPersonalizadasRepository.UpsertAsync(model);
        }

        public Task<ColunasPersonalizadas> GetByIdAsync(string id)
        {
            return _colunasPersonalizadasRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(ColunasPersonalizadas model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<ColunasPersonalizadas> localList, IEnumerable<ColunasPersonalizadas> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the stored columns and inserts the given list as it is. The sync step has
        /// already moved the server Id to IdColuna and given each row a new GUID Id.
        /// </summary>
        public async Task Populate(IEnumerable<ColunasPersonalizadas> list)
        {
            await _colunasPersonalizadasRepository.DeleteAllAsync();
            await _colunasPersonalizadasRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<ColunasPersonalizadas>> GetAllByIdAtividadeAsync(int idAtividade)
        {
            return _colunasPersonalizadasRepository.GetAllByIdAtividadeAsync(idAtividade);
        }

        public Task<IEnumerable<ColunasPersonalizadas>> GetAllAsync()
        {
            return _colunasPersonalizadasRepository.GetAllAsync();
        }

        public Task<IEnumerable<ColunasPersonalizadas>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<ColunasPersonalizadas>("atividades/colunaspersonalizadas", top, page);
        }
    }
}
