/*
 * Builds the shipping page for a set of production orders. LoadOrdemProducao fetches the products
 * of all the given orders in one service call and shows a loading dialog while it does. It then
 * assigns each order the products that match its IdOC or its integration return code.
 * ExpedicaoPage builds the page from the loaded orders, and NavigateExpedicaoPage opens it as a
 * new menu page.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENLEVIA.App.Utilities.Helpers
{
	public static class PageHelper
	{
        public static async Task NavigateExpedicaoPage(List<OrdemProducaoDTO> ordensProducao)
        {
            try
            {
                await App.MenuNavigateNewPage(await ExpedicaoPage(ordensProducao));
            }
            catch (Exception ex)
            {
                // Any failure is logged and no navigation happens.
                Crash.Log(ex, nameof(PageHelper), nameof(NavigateExpedicaoPage));
            }
        }

        public static async Task<ExpedicaoPage> ExpedicaoPage(List<OrdemProducaoDTO> ordensProducao)
        {
            ordensProducao = await LoadOrdemProducao(ordensProducao);

            return new ExpedicaoPage(ordensProducao);
        }

        /// <summary>
        /// Services are resolved on each call, and the same list instance is returned, loaded or
        /// not.
        /// </summary>
        public static async Task<List<OrdemProducaoDTO>> LoadOrdemProducao(List<OrdemProducaoDTO> ordensProducao)
        {
            var deviceActionService = Resolver.Resolve<IDeviceActionService>();
            var ordemProducaoService = Resolver.Resolve<IOrdemProducaoService>();
            var produtoComercialService = Resolver.Resolve<IProdutoComercialService>();

            try
            {
                await deviceActionService.ShowLoadingAsync(AppResources.LoadingExpedicao, cancelable: false);
                var ops = await ordemProducaoService.GetAllAsyncByOrdemProducao(ordensProducao.Select(i => i.IdOC).ToList());
                foreach (var op in ordensProducao)
                {
                    foreach (var item in ops)
                    {
                        // CheckIcons runs on every fetched product once per order.
                        item.CheckIcons();
                    }
                    // Where gives a deferred sequence over ops, so an order's products are
                    // filtered each time they are enumerated.
                    op.Produtos = ops.Where(i => i.IdOC == op.IdOC || i.CodigoRetornoIntegracao == op.CodigoRetornoIntegracao);
                }
                await deviceActionService.HideLoadingAsync();

                return ordensProducao;
            }
            catch (Exception ex)
            {
                // On failure the dialog is hidden and the orders come back with whatever products
                // were assigned before the error.
                await deviceActionService.HideLoadingAsync();
                Crash.Log(ex, nameof(PageHelper), nameof(LoadOrdemProducao));

                return ordensProducao;
            }
        }
    }
}
