/*
 * Answers device UI calls on the desktop. Loading texts and toasts go to FormsPlatform's printed
 * output; the keyboard and camera calls do nothing.
 */
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Plugins;

namespace FENLEVIA.App.Desktop.Services
{
    /// <summary>
    /// The loading overlay and the toasts are printed where the platform prints what the user sees.
    /// </summary>
    public class DeviceActionService : IDeviceActionService
    {
        /// <summary>
        /// Holds the text of the loading overlay now showing, or null once it is hidden.
        /// </summary>
        public string Loading { get; private set; }

        /// <summary>
        /// hideCurrent and cancelable are ignored; a second call replaces the text.
        /// </summary>
        public Task ShowLoadingAsync( string text, bool hideCurrent = false, bool cancelable = false )
        {
            Loading = text;
            FormsPlatform.Print( $"loading: {text}" );
            return Task.CompletedTask;
        }

        public Task HideLoadingAsync()
        {
            // Hiding prints nothing.
            Loading = null;
            return Task.CompletedTask;
        }

        public void Toast( string text, bool longDuration = false )
        {
            FormsPlatform.Print( $"toast: {text}" );
        }

        public void DismissKeyboard()
        {
        }

        public Task GetCameraIntents()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always reports the permission as granted.
        /// </summary>
        public Task<bool> HasPermissionCamera()
        {
            return Task.FromResult( true );
        }
    }
}
