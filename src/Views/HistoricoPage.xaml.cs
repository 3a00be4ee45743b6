/*
 * Shows one carousel page per history note of a production lot, each with a text editor bound to
 * its note, a camera button and a save button, plus toolbar items for the gallery and for
 * deletion. The constructor resolves the services that the handlers later share. Every handler
 * acts on the carousel's SelectedItem, meaning the note on the visible page, and not on the
 * sender. Saving gives a new note an Id, upserts a copy and appends a blank page once the last
 * note has text. Photo and gallery refuse notes that have no Id yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities.Helpers;
using Microsoft.AppCenter.Analytics;
using Plugin.Settings.Abstractions;
using FENLEVIA.App.Controls;

namespace FENLEVIA.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoPage : CarouselPage, ICrash
    {
        #region variables
        private readonly IDeviceActionService _deviceActionService;
        private readonly ISettings _settings;
        private readonly IFileService _fileService;
        private readonly IImageService _imageService;
        private readonly ILoteHistoricoService _loteHistoricoService;
        /// <summary>
        /// One busy flag per action, set when its handler starts and cleared before each return, so
        /// repeated taps during its awaits are dropped. The flags are independent, so different
        /// actions can still overlap.
        /// </summary>
        private bool _buttonSave = false;
        private bool _buttonGallery = false;
        private bool _buttonDelete = false;
        private bool _buttonPhoto = false;

        /// <summary>
        /// Reassigned each time the template builds a page, so these hold only the buttons of the
        /// page built last.
        /// </summary>
        public ExtendedButton ButtonSave { get; set; }
        public ExtendedButton ButtonPhoto { get; set; }
        #endregion

        #region properties
        public ToolbarItem GalleyNavButton { get; set; }
        public ToolbarItem DeleteNavButton { get; set; }
        public ObservableCollection<LoteHistorico> Items { get; set; }
        public int IdLote { get; set; }
        #endregion

        #region construtor
        public HistoricoPage(int idLote, IEnumerable<LoteHistorico> historicos)
        {
            Analytics.TrackEvent("Página de histórico de lote de produção");

            InitializeComponent();
            _fileService = Resolver.Resolve<IFileService>();
            _imageService = Resolver.Resolve<IImageService>();
            _settings = Resolver.Resolve<ISettings>();
            // Copied once into a collection the carousel observes, so the caller's sequence is
            // enumerated a single time, the carousel and handlers share the same items and a note
            // added after a save becomes a page.
            Items = new ObservableCollection<LoteHistorico>(historicos);
            IdLote = idLote;
            Title = string.Format("{0} {1} {2}", AppResources.TitleHistorico, AppResources.Lote, idLote);

            _deviceActionService = Resolver.Resolve<IDeviceActionService>();
            _loteHistoricoService = Resolver.Resolve<ILoteHistoricoService>();

            BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);

            ItemTemplate = new DataTemplate(() =>
            {
                // Inside the lambda this refers to the carousel, so it sets the carousel's
                // background again. The built page gets its colour from the StackLayout below.
                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor);
                var labelId = new Label();
                // Bound to the note's Id but hidden, so the key never appears on screen.
                labelId.SetBinding(Label.TextProperty, nameof(LoteHistorico.Id));
                labelId.IsVisible = false;

                var editorHistorico = new Editor
                {
                    FontSize = 19,
                    TextColor = Color.FromHex(Constants.Color.Black),
                };
                // Editor.Text binds two-way by default, so typing writes into the note's
                // Historico, which the save handler reads back from SelectedItem.
                editorHistorico.SetBinding(Editor.TextProperty, nameof(LoteHistorico.Historico));

                ButtonSave = new ExtendedButton() { Text = FontAwesome.Check, FontFamily = "FontAwesome", FontSize = 30 };
                ButtonPhoto = new ExtendedButton() { Text = FontAwesome.Camera, FontFamily = "FontAwesome", FontSize = 30 };

                // Every generated page subscribes the same handlers. They tell pages apart only
                // through SelectedItem.
                ButtonSave.Clicked += ButtonSaveOnClicked;
                ButtonPhoto.Clicked += ButtonPhotoOnClicked;

                return new ContentPage
                {
                    Content = new StackLayout
                    {
                        BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                        Children = {
                            labelId,
                            new ScrollView
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.Color.BackGroundPageColor),
                                Content = editorHistorico,
                            },
                            new BottomNavigation(new Button[] {ButtonPhoto ,ButtonSave})
                        }
                    }
                };
            });

            // The binding resolves against Items once BindingContext is set to the page on the
            // next line, and adding or removing a note then adds or removes a carousel page.
            this.SetBinding(ItemsSourceProperty, nameof(Items), BindingMode.TwoWay);

            BindingContext = this;

            GalleyNavButton = new ToolbarItem
            {
                Icon = "more.png",
                Order = ToolbarItemOrder.Secondary,
                Text = AppResources.Galeria
            };

            DeleteNavButton = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = AppResources.Deletar
            };

            DeleteNavButton.Clicked += DeleteNavButton_Clicked;
            GalleyNavButton.Clicked += GalleryNavButton_Clicked;

            ToolbarItems.Add(GalleyNavButton);
            ToolbarItems.Add(DeleteNavButton);
        }


        #endregion

        #region events

        private async void ButtonPhotoOnClicked(object sender, EventArgs e)
        {
            if (_buttonPhoto)
                return;

            _buttonPhoto = true;

            // The Id is the key that photos are stored under, so a note must have been saved
            // before a picture can be attached.
            var id = ((LoteHistorico)SelectedItem).Id;

            if (string.IsNullOrEmpty(id))
            {
                await DisplayAlert(AppResources.Atencao, AppResources.MensagemSaveAntes, AppResources.Ok);
                _buttonPhoto = false;
                return;
            }

            await Imagem.TakePicture(_imageService, _fileService, id, _deviceActionService, _settings);

            _buttonPhoto = false;
        }

        private async void ButtonSaveOnClicked(object sender, EventArgs e)
        {
            if (_buttonSave)
                return;

            _buttonSave = true;

            // This is the bound instance itself, so the Id assigned below stays on it and the
            // photo, gallery and delete handlers see it later.
            var item = (LoteHistorico)SelectedItem;

            // A new entry gets its key when it is first saved.
            if (string.IsNullOrEmpty(item.Id))
                item.Id = Guid.NewGuid().ToString();

            // A separate object carrying only the key, the text and this page's lot number is what
            // gets stored.
            var historico = new LoteHistorico()
            {
                Id = item.Id,
                Historico = item.Historico,
                IdLote = IdLote,
            };

            await _deviceActionService.ShowLoadingAsync(AppResources.Saving);
            await _loteHistoricoService.UpsertAsync(historico);
            await _deviceActionService.HideLoadingAsync();
            _deviceActionService.Toast(AppResources.SavedRegistro);

            _buttonSave = false;

            // With saved notes A and B and a blank C, saving C with text makes the last note
            // non-empty, so a blank D is appended. Saving A while C is still blank appends
            // nothing, so only one empty page exists at the end.
            if (!string.IsNullOrEmpty(Items.LastOrDefault().Historico))
            {
                Items.Add(new LoteHistorico() { IdLote = IdLote });
            }
        }

        private async void GalleryNavButton_Clicked(object sender, EventArgs e)
        {
            if (_buttonGallery)
                return;

            _buttonGallery = true;

            var item = (LoteHistorico)SelectedItem;

            // Same rule as the photo button: the gallery lists images by the note's Id.
            if (string.IsNullOrEmpty(item.Id))
            {
                await DisplayAlert(AppResources.Atencao, AppResources.MensagemSaveAntes, AppResources.Ok);
                _buttonGallery = false;
                return;
            }

            await Imagem.ShowGallery(_imageService, _deviceActionService, item.Id);

            _buttonGallery = false;
        }

        private async void DeleteNavButton_Clicked(object sender, EventArgs e)
        {
            if (_buttonDelete)
                return;

            _buttonDelete = true;

            // Returns true only when the Sim button is chosen. Cancelling clears the flag and
            // leaves everything unchanged.
            var deseja = await
                DisplayAlert(AppResources.Atencao,
                    AppResources.MensagemDesejaDeletarHistorico,
                    AppResources.Sim,
                    AppResources.Nao);

            if (!deseja)
            {
                _buttonDelete = false;
                return;
            }

            await _deviceActionService.ShowLoadingAsync(AppResources.Deleting);
            var idHistorico = ((LoteHistorico)SelectedItem).Id;
            // The stored record is fetched by Id and that instance is passed to the delete. The
            // empty page of a new note has no stored record and stays.
            var loteHistorico = await _loteHistoricoService.GetByIdAsync(idHistorico);

            if (loteHistorico != null)
            {
                await this._loteHistoricoService.DeleteAsync(loteHistorico);
                // The deleted note leaves the carousel too, so it cannot be edited or saved again.
                Items.Remove((LoteHistorico)SelectedItem);
            }

            // The loading indicator is hidden and the deleted toast is shown whether or not a
            // stored record was found.
            await _deviceActionService.HideLoadingAsync();
            _deviceActionService.Toast(AppResources.DeletedRegistro);

            _buttonDelete = false;
        }

        public void LogCrash(Exception e, string subCategory)
        {
            // The page's runtime type name becomes the crash category, so entries from this page
            // are grouped under HistoricoPage.
            Crash.Log(e, GetType().Name, subCategory);
        }
        #endregion
    }
}
