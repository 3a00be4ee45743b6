/*
 * Gets and sets the current CultureInfo.
 */
using System.Globalization;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
