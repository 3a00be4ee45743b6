/*
 * Part of the activity-entry page: it sets up the page's view model and opens a multi-value editor
 * for either the serial-number custom column or the observation text. Both click handlers build a
 * six-entry text array plus a field key, then navigate through the navigator resolved from the
 * service provider.
 */
using System;
using System.Collections.Generic;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Constants;
using FENLEVIA.App.Extentions;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.ViewModels;
using Plugin.Settings;
using Refractored.FabControl;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using FENLEVIA.App.Models.ViewModel;

namespace FENLEVIA.App.Views
{
    public partial class LancamentoAtividadePage : ContentPage, ICrash
    {
        string _chaveVoltaCadastro;
        string _chaveLancamentoObservacao = "LOObservacao";
        string _chaveLancamentoNumeroSerie = "LNSSerie";
        ColunaPersonalizadaAtividadeAux colunaNumeroSerie;
        MainViewModel _viewModel;
        bool _settings_salvarAndamento = false;
        bool readyForLoad = false;


        public LancamentoAtividadePage()
        {
            InitializeComponent();

            // Reads the save-progress flag from persisted settings, falling back to the default
            // when no value is stored.
            _settings_salvarAndamento = CrossSettings.Current.GetValueOrDefault(Settings.KeySalvarAndamento, Settings.DefaultValueSalvarAndamento);

            // The same instance becomes the binding context and is kept in _viewModel.
            BindingContext = this._viewModel = new MainViewModel();
        }

        private void ItemNumeroSerie_Clicked(object sender, EventArgs e)
        {
            // Requires colunaNumeroSerie to be set beforehand. Index 1 holds the current value:
            // the activity description when the column comes from the activity header, otherwise
            // the observation.
            string[] textos = new string[6] { colunaNumeroSerie.ColunaPersonalizada.Titulo, colunaNumeroSerie.ColunaPersonalizada.IsOrigemHeaderAtividade ? AtividadeLancamento?.Atividade?.Descricao : AtividadeLancamento?.Observacao, "", "", colunaNumeroSerie.ColunaPersonalizada.VariavelCodigo, null };
            // If no INavigator is registered, the click does nothing.
            Startup.ServiceProvider.GetService<INavigator>()?.NavTo(new ColunaPersonalizadaValorMultiPage(_chaveLancamentoNumeroSerie, textos, null, Models.Enum.KeyboardType.Text, -1));
        }

        private void ItemObservacao_Clicked(object sender, EventArgs e)
        {
            string[] textos = new string[6] { "Observação", AtividadeLancamento?.Observacao, "Inserir observações...", "", "Observacao", null };
            Startup.ServiceProvider.GetService<INavigator>()?.NavTo(new ColunaPersonalizadaValorMultiPage(_chaveLancamentoObservacao, textos, null, Models.Enum.KeyboardType.Text, -1));
        }
    }

    /// <summary>
    /// Pairs a table section with the custom column definition it displays.
    /// </summary>
    class ColunaPersonalizadaAtividadeAux
    {
        public TableSection Section { get; set; }
        public ColunasPersonalizadas ColunaPersonalizada { get; set; }
    }
}
