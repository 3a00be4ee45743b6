using System;
using System.Text.RegularExpressions;
using FENLEVIA.App.Abstractions.Services;
using Plugin.Settings.Abstractions;

namespace FENLEVIA.App.Utilities.Helpers
{
    public static class General
    {
        /// <summary>
        /// Runs at every start. The first run creates the local schema. A run under a new build
        /// drops and creates the reference tables again and keeps the activity-entry tables, as
        /// DropTables and CreateTables do with false. The build is stored only after that work
        /// succeeds, so a failure is retried at the next start.
        /// </summary>
        public static void PerformUpdateTasks(ISettings settings, IAppInfoService appInfoService, IDatabaseService databaseService)
        {
            try
            {
                var lastBuild = settings.GetValueOrDefault(Constants.LastBuildKey, string.Empty);
                var build = appInfoService.Build;

                if (string.IsNullOrEmpty(lastBuild))
                {
                    databaseService.CreateTables();
                }
                else if (lastBuild != build)
                {
                    databaseService.DropTables(false);
                    databaseService.CreateTables(false);
                    // The reference tables are empty again, so the start asks for a sync as on a
                    // device that never synced (SyncService keeps its last date under this key).
                    settings.Remove("lastSynced");
                }
                else
                {
                    return;
                }

                settings.AddOrUpdateValue(Constants.LastBuildKey, build);
            }
            catch (Exception ex)
            {
                Crash.Log(ex, nameof(General), nameof(PerformUpdateTasks));
            }
        }

        public static bool InDebugMode()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        /// <summary>
        /// Keeps only the digits 0-9 of the text, e.g. "18:59:59" gives "185959".
        /// </summary>
        public static string RemoveAlfa(string text)
        {
            return Regex.Replace(text ?? string.Empty, "[^0-9]", string.Empty);
        }
    }
}
