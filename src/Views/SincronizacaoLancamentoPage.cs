using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Controls;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Resources;
using FENLEVIA.App.Utilities;
using FENLEVIA.App.Utilities.Helpers;
using Xamarin.Forms;

namespace FENLEVIA.App.Views
{
    /// <summary>
    /// Sends one entry of an online activity to the server at once and follows the server job
    /// that takes it in. An entry that already carries a job id is not sent again; its job is
    /// followed. When the job succeeds the entry is deleted locally, as the sync does for the
    /// online entries still pending.
    /// </summary>
    public class SincronizacaoLancamentoPage : ContentPage, ICrash
    {
        /// <summary>
        /// Milliseconds between two checks of a job that has not finished yet.
        /// </summary>
        private const int CheckStatusDelay = 3000;

        private readonly IAtividadeLancamentoService _atividadeLancamentoService;
        private readonly ISyncService _syncService;
        private readonly IDeviceActionService _deviceActionService;
        private readonly string _idLancamento;
        private bool _appeared;
        private bool _running;
        private bool _finished;

        private Grid GridSync { get; set; }
        private Label LabelStatus { get; set; }
        private Label LabelMensagem { get; set; }

        public SincronizacaoLancamentoPage(string idLancamento)
        {
            _atividadeLancamentoService = Resolver.Resolve<IAtividadeLancamentoService>();
            _syncService = Resolver.Resolve<ISyncService>();
            _deviceActionService = Resolver.Resolve<IDeviceActionService>();

            _idLancamento = idLancamento;

            Title = AppResources.TitleSincronizacao;

            // The same row as a step of SincronizePage: a spinner while it runs, then a check
            // mark or an empty square.
            GridSync = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 60 },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    {
                        new Label
                        {
                            Text = AppResources.SyncLancamentoAtividadeOnline,
                            TextColor = Color.FromHex(Constants.Color.Primary),
                            FontSize = 19
                        }, 1, 0
                    },
                    {
                        new ActivityIndicator
                        {
                            Color = Color.FromHex(Constants.Color.Primary),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 30,
                            HeightRequest = 30,
                            IsVisible = true,
                            IsRunning = true
                        }, 0, 0
                    }
                }
            };

            LabelStatus = new Label
            {
                FontSize = 17,
                TextColor = Color.FromHex(Constants.Color.Darkgray)
            };

            LabelMensagem = new Label
            {
                FontSize = 15,
                TextColor = Color.FromHex(Constants.Color.Gray)
            };

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 20, 15, 20),
                    Children =
                    {
                        new BoxView
                        {
                            HeightRequest = 1,
                            Color = Color.FromHex(Constants.Color.Statusbar)
                        },
                        GridSync,
                        new BoxView
                        {
                            HeightRequest = 1,
                            Color = Color.FromHex(Constants.Color.Statusbar)
                        },
                        LabelStatus,
                        LabelMensagem
                    }
                }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _appeared = true;

            if (_running || _finished)
                return;

            _running = true;

            await SincronizarAsync();

            _running = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stops following the job; the entry keeps its job id, so the sync or a later visit
            // checks it again.
            _appeared = false;
        }

        private async Task SincronizarAsync()
        {
            try
            {
                var atividadeLancamento = await _atividadeLancamentoService.GetFullByIdAsync(_idLancamento);

                if (atividadeLancamento == null)
                {
                    Finish(false, null, AppResources.Fail);
                    return;
                }

                ShowStatus(null, AppResources.TestConnectivity);

                if (!await _syncService.TestServerConnectivity())
                {
                    Finish(false, null, AppResources.SemConexao);
                    return;
                }

                if (atividadeLancamento.IdJob == null)
                {
                    // An entry the server already has is not sent twice.
                    if (await _atividadeLancamentoService.CheckAtividadeOnlineAlreadySynced(atividadeLancamento.Id))
                    {
                        await _atividadeLancamentoService.DeleteFullAsync(atividadeLancamento);
                        Finish(true, null, AppResources.SyncingComplete);
                        return;
                    }

                    ShowStatus(null, AppResources.SyncStarted);

                    var result = await _syncService.SyncAtividadeLancamentoOnline(atividadeLancamento);

                    if (!result.IsValid)
                    {
                        Finish(false, null, result.Errors.FirstOrDefault());
                        return;
                    }

                    // The server answers the id of the job that takes the entry in.
                    var idJob = result.Result.First();

                    _atividadeLancamentoService.UpdateIdJob(atividadeLancamento.Id, idJob);
                    atividadeLancamento.IdJob = idJob;
                }

                await FollowJobAsync(atividadeLancamento);
            }
            catch (Exception ex)
            {
                LogCrash(ex, MethodBase.GetCurrentMethod().Name);
                Finish(false, null, AppResources.SyncFailed);
            }
        }

        /// <summary>
        /// Checks the job until it ends or the page is left. A failed job leaves the entry with its
        /// job id, so the next sync stops at it (CheckSyncPendingAtividadeLancamentoOnlineAsync).
        /// </summary>
        private async Task FollowJobAsync(AtividadeLancamentoDTO atividadeLancamento)
        {
            while (_appeared)
            {
                JobStateName? estado = null;
                string mensagem = null;
                // The callback of each job state records that state and the server's text.
                Action<string> Estado(JobStateName e) => s =>
                {
                    estado = e;
                    mensagem = s;
                };

                await SyncOnline.CheckStatus(atividadeLancamento.IdJob.Value,
                    Estado(JobStateName.Enqueued),
                    Estado(JobStateName.Failed),
                    Estado(JobStateName.Processing),
                    Estado(JobStateName.Scheduled),
                    Estado(JobStateName.Succeeded),
                    s =>
                    {
                        mensagem = s ?? AppResources.SyncFailed;
                    },
                    s =>
                    {
                        mensagem = AppResources.MensagemFalhaCarregarStateJob;
                    },
                    s =>
                    {
                        mensagem = $"{AppResources.SyncStatus}: {s}";
                    },
                    null);

                switch (estado)
                {
                    case JobStateName.Succeeded:
                        await _atividadeLancamentoService.DeleteFullAsync(atividadeLancamento);
                        Finish(true, estado, mensagem ?? AppResources.SyncingComplete);
                        _deviceActionService.Toast(AppResources.SyncingComplete, false);
                        return;

                    case JobStateName.Failed:
                        Finish(false, estado, mensagem);
                        return;

                    case null:
                        // The state could not be had: the entry keeps its job id.
                        Finish(false, null, mensagem);
                        return;

                    default:
                        ShowStatus(estado, mensagem);
                        await Task.Delay(CheckStatusDelay);
                        break;
                }
            }
        }

        private void ShowStatus(JobStateName? estado, string mensagem)
        {
            LabelStatus.Text = estado.HasValue ? $"{AppResources.SyncStatus}: {estado.Value}" : string.Empty;
            LabelMensagem.Text = mensagem;
        }

        /// <summary>
        /// Shows the outcome and replaces the spinner with the check mark (success) or the red
        /// square (failure).
        /// </summary>
        private void Finish(bool success, JobStateName? estado, string mensagem)
        {
            _finished = true;

            ShowStatus(estado, mensagem);

            GridSync.Children.RemoveAt(GridSync.Children.Count - 1);
            GridSync.Children.Add(new ExtendedLabel
            {
                Text = success ? FontAwesome.CheckSquare : FontAwesome.Square,
                FontFamily = "FontAwesome",
                FontSize = 30,
                IsEnabled = false,
                TextColor = success ? Color.FromHex(Constants.Color.Primary) : Color.Red
            }, 0, 0);
        }

        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
