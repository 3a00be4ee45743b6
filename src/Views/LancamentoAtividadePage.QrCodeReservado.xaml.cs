/*
 * Handles the result of scanning a reserved-lot QR code for one product of the activity entry. It
 * closes the scanner and accepts only lot codes, or container-movement codes that carry a lot
 * number. It rejects a lot already assigned to any product, and otherwise stores the lot on that
 * product.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using System;
using System.Linq;
using Xamarin.Forms;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        private async void QRCodeReservadoLido(AtividadeLancamentoProdutoViewModel produto, string result)
        {
            // Closes the scanner before any alert or rescan, including when the result is empty.
            await Navigation.PopAsync();

            if (!string.IsNullOrWhiteSpace(result))
            {
                var typeDTO = await QrCode.GetObject(result, false);

                if (typeDTO.Item1 == QrCodeTypes.LotesDTO ||
                (typeDTO.Item1 == QrCodeTypes.MovimentoRecipienteQrCode && !string.IsNullOrEmpty(((Models.Data.MovimentoRecipienteQrCode)typeDTO.Item2).NumeroLote)))
                {
                    // Removes every "#NLOTE#" marker, so a result of "#NLOTE#123" gives "123", the
                    // value compared and stored below.
                    var nlote = result.Replace("#NLOTE#", "");

                    // Verifica se já existe QRCode informado nos produtos
                    if (AtividadeLancamento.AtividadeLancamentoProdutos.Any(i => i.QRCodeNumeroLoteReservado == nlote))
                    {
                        // Avisa usuário que o QRCode Reservado já foi informado
                        await DisplayAlert(null, AppResources.QRCodeReservadoJaInformado, AppResources.Ok);

                        // E chama a tela para scannear QRCode para informar em outro produto
                        await CallScanPageQRCodeReservado();

                        return;
                    }

                    // Writes to the list entry whose Id matches produto's Id, not to produto
                    // itself; First throws if no entry matches.
                    AtividadeLancamento.AtividadeLancamentoProdutos.First(i => i.Id == produto.Id).QRCodeNumeroLoteReservado = nlote;

                    // Products of other types never block the save; only own-production products
                    // without a lot keep the scanner reopening.
                    if (AtividadeLancamento.AtividadeLancamentoProdutos.Any(i => i.Produto.TipoNovo == TipoProduto.ProducaoPropria && string.IsNullOrEmpty(i.QRCodeNumeroLoteReservado)))
                        // Chama a tela para scannear QRCode para informar em outro produto
                        await CallScanPageQRCodeReservado();
                    else
                        await SaveAtividadeAsync(false);
                }
                else
                    await DisplayAlert(null, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
            }
            else
                await DisplayAlert(null, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
        }
    }
}
