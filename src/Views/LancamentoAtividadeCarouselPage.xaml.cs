/*
 * Hosts the activity-entry page inside a carousel and adds toolbar actions for reading QR codes,
 * opening the image gallery and cancelling the entry. Scanned codes go to the entry page through
 * ReadQrCodeAsync. They arrive either from the ScanPage built in the constructor or from a modal
 * ScanPage opened by CallScanPage. When continuous reading is turned on in Settings, the scanner
 * reopens after each successful read, and a page opened from the scanner starts scanning as soon
 * as it first appears. Boolean flags keep each toolbar action from running twice at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LancamentoAtividadeCarouselPage : CarouselPage, ICrash
	{
		private readonly IDeviceActionService _deviceActionService;
		/// <summary>
		/// Each *Clicked flag is set while its handler's awaited work is running and cleared
		/// afterwards, so repeated taps are ignored in the meantime.
		/// </summary>
		private bool _firstAppear, _cancelClicked, _galeriaClicked, _qrcodelClicked, _lancamentoPlanejamento;
		private readonly IImageService _imageService;
		private bool _fromScanner;
		public LancamentoAtividadePage AtividadeLancamentoPage { get; set; }

		public ScanPage QrCodePage { get; set; }

		public ToolbarItem QrCodeNavButton { get; set; }
		public ToolbarItem GalleyNavButton { get; set; }

		public ToolbarItem CancelNavButton { get; set; }

		public LancamentoAtividadeCarouselPage(AtividadeLancamentoViewModel atividadeLancamento = null, bool lancamentoPlanejamento = false, bool edicao = false, bool fromScanner = false)
		{
			InitializeComponent();

			_lancamentoPlanejamento = lancamentoPlanejamento;
			_fromScanner = fromScanner;

			_imageService = Resolver.Resolve<IImageService>();

			Title = AppResources.LanveVik;

			_deviceActionService = Resolver.Resolve<IDeviceActionService>();
			BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);

			AtividadeLancamentoPage = new LancamentoAtividadePage(atividadeLancamento, lancamentoPlanejamento, edicao, fromScanner);

			QrCodePage = new ScanPage(QrCodeRead);

			QrCodeNavButton = new ToolbarItem()
			{
				Icon = "ic_qrcode_white_36dp.png",
				Order = ToolbarItemOrder.Primary,
			};

			GalleyNavButton = new ToolbarItem()
			{
				Icon = "more.png",
				Order = ToolbarItemOrder.Secondary,
				Text = AppResources.Galeria,
			};

			CancelNavButton = new ToolbarItem()
			{
				Order = ToolbarItemOrder.Secondary,
				Text = AppResources.CancelarLancamentoAtividade,
			};

			QrCodeNavButton.Clicked += QrCodeNavButton_Clicked;
			// Planning entries get no gallery action, so the handler is neither attached nor added
			// to the toolbar for them.
			if (!_lancamentoPlanejamento)
			{
				GalleyNavButton.Clicked += GalleyNavButton_Clicked;
			}

			CancelNavButton.Clicked += CancelNavButton_Clicked;

			if (!_lancamentoPlanejamento)
			{
				ToolbarItems.Add(GalleyNavButton);
			}

			ToolbarItems.Add(CancelNavButton);

			Children.Add(AtividadeLancamentoPage);
			// The QR button is not added to the toolbar here; it is added in OnCurrentPageChanged
			// when the current page is at index 0.
			CurrentPage = AtividadeLancamentoPage;
		}

		private void QrCodeRead(string qrcode)
		{	
			// The callback may arrive off the UI thread, so the read and the page switch are
			// marshalled onto the main thread, and the carousel returns to the entry page after
			// the read.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await AtividadeLancamentoPage.ReadQrCodeAsync(qrcode);
				CurrentPage = AtividadeLancamentoPage;
			});
		}

		private async void CancelNavButton_Clicked(object sender, EventArgs e)
		{
			if (_cancelClicked) return;
			_cancelClicked = true;

			await AtividadeLancamentoPage.CancelAtividadeAsync();

			_cancelClicked = false;
		}

		private async void GalleyNavButton_Clicked(object sender, EventArgs e)
		{
			if (_galeriaClicked) return;

			_galeriaClicked = true;

			var id = AtividadeLancamentoPage.AtividadeLancamento.Id;

			await Utilities.Helpers.Imagem.ShowGallery(_imageService, _deviceActionService, id);

			_galeriaClicked = false;
		}

		private async void QrCodeNavButton_Clicked(object sender, EventArgs e)
		{
			if (_qrcodelClicked) return;

			_qrcodelClicked = true;
			try
			{
				// The CallScanPage method is handed over as a delegate; any exception that reaches
				// this handler is logged, and the flag is still cleared.
				await QrCode.CallScanPage(CallScanPage);
			}
			catch (Exception ex)
			{
				LogCrash(ex, "LancamentoAtividadeCaourselPage/ScanPage");
			}
			_qrcodelClicked = false;
		}

		async Task CallScanPage()
		{
			try
			{
				// The second argument passes the continuous-reading setting to the scanner, and
				// the callback receives the decoded text.
				var scanPage = new ScanPage(qrcode =>
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						// The modal scanner is closed before the code is handled, so alerts and
						// later scans appear over the entry page.
						await Navigation.PopModalAsync();

						if (!string.IsNullOrWhiteSpace(qrcode))
						{
							try
							{
								await AtividadeLancamentoPage.ReadQrCodeAsync(qrcode);

								if (Utilities.Helpers.Settings.QrCodeLeituraInfinita)
								{
									await Task.Delay(Utilities.Helpers.Settings.QrCodeLeituraInfinitaDelay);
									// With continuous reading enabled, the method calls itself
									// after the configured delay and pushes a fresh scanner, so
									// scanning repeats until a read or push fails or the setting
									// is turned off.
									await CallScanPage();
								}
							}
							catch(Exception excp)
							{
								LogCrash(excp, System.Reflection.MethodBase.GetCurrentMethod().Name);
								// Errors from reading a code are shown to the user with the
								// exception's message as well as logged, and scanning doesn't
								// restart after a failed read.
								await DisplayAlert(AppResources.TitleQRCode, excp.Message, AppResources.Ok);
							}
						}
						else
						{
							await DisplayAlert(AppResources.TitleQRCode, AppResources.QRCodeNaoReconhecido, AppResources.Ok);
						}
					});
				}, Utilities.Helpers.Settings.QrCodeLeituraInfinita);

				await Navigation.PushModalAsync(scanPage);
			}
			catch (Exception e)
			{
				LogCrash(e, "LancamentoAtividadeCarouselPage/ScanPage");
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (!_firstAppear)
			{
				_firstAppear = true;
			}

			App.RefreshMenuPage();

			if (_fromScanner && Utilities.Helpers.Settings.QrCodeLeituraInfinita)
			{
				// The flag is cleared before the scanner opens, so returning to this page later
				// doesn't open the scanner again; the call isn't awaited, and failures are logged
				// inside CallScanPage.
				_fromScanner = false;
				CallScanPage();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			App.RefreshMenuPage();
		}

		protected override async void OnCurrentPageChanged()
		{
			if (Children.IndexOf(CurrentPage) == 0)
			{
				// On page index 0 the QR button is added; on index 1 the camera intents are
				// awaited first and then the button is removed.
				ToolbarItems.Add(QrCodeNavButton);
			}
			else if (Children.IndexOf(CurrentPage) == 1)
			{
				await _deviceActionService.GetCameraIntents();
				ToolbarItems.Remove(QrCodeNavButton);
			}

			base.OnCurrentPageChanged();
		}

		#region ICrash

		public void LogCrash(Exception e, string subCategory)
		{
			// Errors are logged with this page's type name as the category and the caller's label
			// as the subcategory.
			Utilities.Helpers.Crash.Log(e, GetType().Name, subCategory);
		}

		#endregion
	}
}
