/*
 * Shows a set of images as a three-column grid of cached thumbnails and lets the user open any one
 * in a popup or delete the whole set. The constructor resolves its services, copies the images
 * into the Items list and builds the grid in code. The grid is bound to Items by name, and the
 * page sets itself as the binding context. Appearing clears the image library's memory cache and
 * forces a full garbage collection. Deleting asks for confirmation and then removes each image
 * through the image service while a loading indicator is shown.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using DLToolkit.Forms.Controls;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Config;
using FFImageLoading.Work;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Models.Data;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;

namespace FENLEVIA.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImagesPage : ContentPage, ICrash
	{
		public EventHandler OnConfirm;
        public ExtendedList<Models.Data.MPImage> Items { get; set; }

		private readonly IDeviceActionService _deviceActionService;
		private readonly IFileService _fileService;
		private readonly IImageService _imageService;
		private bool _buttonDelete;
		private readonly string _idVinculo;

		public ImagesPage(string title, string idVinculo,  System.Collections.Generic.IEnumerable<MPImage> imagens)
		{
			Analytics.TrackEvent("Página de imagens");

			InitializeComponent();

			_idVinculo = idVinculo;
			_fileService = Resolver.Resolve<IFileService>();
			_deviceActionService = Resolver.Resolve<IDeviceActionService>();
			_imageService = Resolver.Resolve<IImageService>();

			Task.Delay(100).Wait();

            Items = imagens.ToExtendedList();
            Title = title;
            BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);


			// RecycleElement reuses cells as rows scroll, so each cell's image source changes with
			// whatever item is bound to it.
			FlowListView flow = new FlowListView(ListViewCachingStrategy.RecycleElement)
			{
				FlowColumnCount = 3,
				SeparatorVisibility = SeparatorVisibility.None,
				HasUnevenRows = false,
				
				RowHeight = 100,
				FlowColumnTemplate = new DataTemplate(() =>
				{
					CachedImage imagem;
					CachedImage image = new CachedImage
					{
						HeightRequest = 100,
						Aspect = Aspect.Fill,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						LoadingPlaceholder = "icon.png",
						DownsampleToViewSize = true,
						DownsampleHeight = 100,
						Margin = new Xamarin.Forms.Thickness(2, 2, 2, 2),
						LoadingDelay = 200
					};

					try
					{
						// The tap handler captures this wrapper rather than a fixed source, so the
						// popup opens whichever Source is bound at the moment of the tap, even
						// after the cell has been recycled.
						imagem = new ExtendedCachedImage(image);
						imagem.GestureRecognizers.Add(new TapGestureRecognizer
						{
							Command = new Command(async () =>
							{
                                PopUpImagePage page = new PopUpImagePage(imagem.Source);
                                await PopupNavigation.Instance.PushAsync(page);
							}),
						});
					}

					catch (Exception e)
					{
						// If the wrapper or its gesture can't be built, the failure is logged
						// under the executing method's name and a plain CachedImage is returned
						// instead, which has no tap-to-open behaviour.
						LogCrash(e, System.Reflection.MethodBase.GetCurrentMethod().Name);
						imagem = new CachedImage();
					}

					return imagem;
				})
			};

			flow.SetBinding(FlowListView.FlowItemsSourceProperty, "Items");
			Content = 	 new StackLayout()
			             {
				             BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
			             	Children =
			             	{
			             		new StackLayout {VerticalOptions = LayoutOptions.StartAndExpand, Children = {flow}}
			             	}
			             };
			// Setting the page as its own binding context makes the "Items" path on the grid
			// resolve to the Items property.
			BindingContext = this;
		}

		protected override void OnAppearing()
        {
            base.OnAppearing();

            ImageService.Instance.InvalidateMemoryCache();

            // Clearing the memory cache first drops the cached bitmaps, so the forced collection
            // can reclaim them before the page is shown again.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

		async void ButtonDeleteOnClicked(object sender, EventArgs e)
		{
			// This flag blocks a second tap while the prompt or the deletion is still running; it
			// is reset when the user cancels or when all deletions finish.
			if (_buttonDelete)
				return;

			_buttonDelete = true;
			if (!await DisplayAlert(AppResources.Atencao, AppResources.MensagemDesejaDeletarHistorico, AppResources.Sim, AppResources.Nao))
			{
				_buttonDelete = false;
				return;
			}

			await _deviceActionService.ShowLoadingAsync(AppResources.Deleting, false, false);

            // Each delete is awaited before the next one starts, so images are removed one at a
            // time in list order.
            foreach (var item in Items)
                await _imageService.DeleteAsync(item);
			
			await _deviceActionService.HideLoadingAsync();
			_deviceActionService.Toast(AppResources.DeletedRegistro, false);

			_buttonDelete = false;
		}

		#region ICrash

		public void LogCrash(Exception e, string subCategory)
		{
			Crash.Log(e, GetType().Name, subCategory);
		}

		#endregion
	}
}
