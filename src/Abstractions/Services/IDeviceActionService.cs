/*
 * Device UI actions: an awaitable loading overlay with hide and cancel options, a toast, keyboard
 * dismissal, and camera intent and permission calls.
 */
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IDeviceActionService
    {
        Task ShowLoadingAsync(string text, bool hideCurrent = false, bool cancelable = false);
        void Toast(string text, bool longDuration = false);
        Task HideLoadingAsync();

        void DismissKeyboard();

        Task GetCameraIntents();

        Task<bool> HasPermissionCamera();
    }
}
