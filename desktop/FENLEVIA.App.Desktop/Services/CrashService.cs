/*
 * Writes the category, subcategory and exception as one line through LogService's shared file.
 */
using System;
using FENLEVIA.App.Abstractions.Services;

namespace FENLEVIA.App.Desktop.Services
{
    public class CrashService : ICrashService
    {
        public void Log( Exception e, string category, string subcategory )
        {
            LogService.Write( $"{category} | {subcategory} | {e}" );
        }
    }
}
