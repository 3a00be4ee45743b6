using FENLEVIA.App.Abstractions.Services;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Services
{
    /// <summary>
    /// The session of the logged user and company. Every value lives in the settings, so the
    /// session outlives a restart and every instance of this service sees the same user.
    /// </summary>
    public class AuthService : IAuthService
    {
        private const string UserEmailKey = "auth:userEmail";
        private const string UserNameKey = "auth:userName";
        private const string UserIdKey = "auth:userId";
        private const string EmpresaIdKey = "auth:empresaId";
        private const string EmpresaCNPJKey = "auth:empresaCNPJ";
        private const string EmpresaNomeKey = "auth:empresaNome";

        private readonly ISettings _settings;
        private readonly IDeviceActionService _deviceActionService;

        public AuthService(ISettings settings, IDeviceActionService deviceActionService)
        {
            _settings = settings;
            _deviceActionService = deviceActionService;
        }

        public bool IsAuthenticated => !string.IsNullOrEmpty(UserId);

        public string UserEmail
        {
            get => _settings.GetValueOrDefault(UserEmailKey, string.Empty);
            set => _settings.AddOrUpdateValue(UserEmailKey, value);
        }

        /// <summary>
        /// The e-mail of the user of the session before, kept by LogOut.
        /// </summary>
        public string PreviousUserEmail => _settings.GetValueOrDefault(Constants.LastLoginEmail, string.Empty);

        public bool UserChanged => PreviousUserEmail != UserEmail;

        public string UserName
        {
            get => _settings.GetValueOrDefault(UserNameKey, string.Empty);
            set => _settings.AddOrUpdateValue(UserNameKey, value);
        }

        public string UserId
        {
            get => _settings.GetValueOrDefault(UserIdKey, string.Empty);
            set => _settings.AddOrUpdateValue(UserIdKey, value);
        }

        public string EmpresaId
        {
            get => _settings.GetValueOrDefault(EmpresaIdKey, string.Empty);
            set => _settings.AddOrUpdateValue(EmpresaIdKey, value);
        }

        public string EmpresaCNPJ
        {
            get => _settings.GetValueOrDefault(EmpresaCNPJKey, string.Empty);
            set => _settings.AddOrUpdateValue(EmpresaCNPJKey, value);
        }

        public string EmpresaNome
        {
            get => _settings.GetValueOrDefault(EmpresaNomeKey, string.Empty);
            set => _settings.AddOrUpdateValue(EmpresaNomeKey, value);
        }

        /// <summary>
        /// Keeps the user's e-mail as PreviousUserEmail, then clears the user and the company, so
        /// IsAuthenticated is false afterwards.
        /// </summary>
        public void LogOut(string logoutMessage = null)
        {
            _settings.AddOrUpdateValue(Constants.LastLoginEmail, UserEmail);

            _settings.Remove(UserEmailKey);
            _settings.Remove(UserNameKey);
            _settings.Remove(UserIdKey);
            _settings.Remove(EmpresaIdKey);
            _settings.Remove(EmpresaCNPJKey);
            _settings.Remove(EmpresaNomeKey);

            if (!string.IsNullOrEmpty(logoutMessage))
                _deviceActionService.Toast(logoutMessage);
        }
    }
}
