/*
 * Reads the current UI culture and switches the culture settings used for formatting and
 * resources.
 */
using System.Globalization;
using System.Threading;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Desktop.Services
{
    public class LocalizeService : ILocalizeService
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale( CultureInfo ci )
        {
            // Sets the defaults for threads created later as well as the current thread, so both
            // use the new culture.
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
