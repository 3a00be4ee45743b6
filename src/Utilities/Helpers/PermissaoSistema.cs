/*
 * Checks whether the logged-in employee has a named permission by asking the employee service with
 * the auth user id. The production-order edit permission is refused without any lookup.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Resources;
using System;
using System.Threading.Tasks;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class PermissaoSistema
	{
        public static async Task<bool> FuncionarioHasPermissionAsync(string permissao)
        {
            if(permissao == AppResources.mnuPlanti_OrdemProducao_Edit)
                return false;

            var funcionarioService = Resolver.Resolve<IFuncionarioService>();
            var authService = Resolver.Resolve<IAuthService>();
            return await funcionarioService.HasPermission(Convert.ToInt32(authService.UserId), permissao);
        }
    }
}
