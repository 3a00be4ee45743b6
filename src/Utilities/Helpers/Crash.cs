/*
 * Reports an exception: it writes the exception to the console, tries to show a generic failure
 * toast and hide the loading indicator, then forwards it to ICrashService, tagging the category in
 * debug mode.
 */
using System;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Resources;

namespace FENLEVIA.App.Utilities.Helpers
{
    public static class Crash
    {
        public static void Log(Exception e, string category, string subCategory)
        {
            Console.WriteLine(e);
            if (General.InDebugMode())
            {
                category = $"#DEBUG# {category}";
            }
            try
            {
                var deviceActionService = Resolver.Resolve<IDeviceActionService>();
                deviceActionService.Toast($"{AppResources.MensagemFalhaInesperada}",true);
                deviceActionService.HideLoadingAsync();
            }
            catch (Exception)
            {
            }
            // This call is outside the try, so a failure here reaches the caller.
            Resolver.Resolve<ICrashService>().Log(e, category, subCategory);
        }
    }
}
