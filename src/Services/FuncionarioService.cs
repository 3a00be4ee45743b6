/*
 * Wraps IFuncionarioRepository for Funcionario records and adds three things: Populate also stores
 * each employee's attached Permissao list through IPermissaoService, GetAllAsync hides one fixed
 * account, and HasPermission turns a synchronous failure into false. The API list comes from the
 * funcionarios endpoint, and Authenticate passes credentials to the repository.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Services
{
    public class FuncionarioService : IFuncionarioService
    {
        private readonly IFuncionarioRepository _funcionarioRepository;
        private readonly IPermissaoService _permissaoService;
        private readonly IApiService _apiService;

        public FuncionarioService(IFuncionarioRepository funcionarioRepository, IPermissaoService permissaoService, IApiService apiService)
        {
            _funcionarioRepository = funcionarioRepository;
            _permissaoService = permissaoService;
            _apiService = apiService;
        }

        public Task InsertAsync(Funcionario model)
        {
            return _funcionarioRepository.InsertAsync(model);
        }

        public Task UpdateAsync(Funcionario model)
        {
            return _funcionarioRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(Funcionario model)
        {
            return _funcionarioRepository.UpsertAsync(model);
        }

        public Task<Funcionario> GetByIdAsync(int id)
        {
            return _funcionarioRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(Funcionario model)
        {
            throw new NotImplementedException();
        }

        public Task DeleteOldAsync(IEnumerable<Funcionario> localList, IEnumerable<Funcionario> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The order is: clear employees, gather permissions, store them, insert employees. list is
        /// enumerated twice, once by the loop and once by InsertAllAsync, so a lazily built
        /// sequence is evaluated twice.
        /// </summary>
        public async Task Populate(IEnumerable<Funcionario> list)
        {
            await _funcionarioRepository.DeleteAllAsync();

            var permissoesAntigas = new List<Permissao>();

            // Entries with null or empty Permissoes add nothing. For example, employees with 3, 0
            // and 2 permissions yield one list of 5.
            foreach (var funcionario in list)
            {
                if (funcionario.Permissoes != null && funcionario.Permissoes.Any())
                    permissoesAntigas.AddRange(funcionario.Permissoes);
            }

            // IPermissaoService.Populate is called only when at least one permission was gathered.
            // When none was, it is not called at all.
            if (permissoesAntigas.Any())
                await _permissaoService.Populate(permissoesAntigas);

            await _funcionarioRepository.InsertAllAsync(list);
        }

        /// <summary>
        /// Removes only the first row whose Email equals the fixed literal. If two rows share it,
        /// one of them is still returned.
        /// </summary>
        public async Task<IEnumerable<Funcionario>> GetAllAsync()
        {
            var funcionario = (await _funcionarioRepository.GetAllAsync()).ToList();

            if (funcionario.Any(i => i.Email == "admin@company.example"))
            {
                funcionario.Remove(funcionario.First(i => i.Email == "admin@company.example"));
            }

            return funcionario;
        }

        public Task<Funcionario> Authenticate(string email, string senha)
        {
            return _funcionarioRepository.Authenticate(email, senha);
        }

        public Task<IEnumerable<Funcionario>> GetListFromApi(int? top = null, int? page = null)
        {
            return _apiService.GetListFromApi<Funcionario>("funcionarios", top, page);
        }

        /// <summary>
        /// Only an exception thrown while making the call reaches this catch; it is logged through
        /// Crash.Log with the class name and the "Permissões" tag, and the method returns false. A
        /// fault carried inside the returned task surfaces at the caller's await instead.
        /// </summary>
        public Task<bool> HasPermission(int idFuncionario, string permissao)
        {
            try
            {
                return _funcionarioRepository.HasPermission(idFuncionario, permissao);
            }
            catch (Exception e)
            {
                Crash.Log(e, GetType().Name, "Permissões");
                return Task.FromResult(false);
            }
        }
    }
}
