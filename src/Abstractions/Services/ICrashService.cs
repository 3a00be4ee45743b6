/*
 * Logs an exception under both a category and a subcategory.
 */
using System;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ICrashService
    {
        void Log(Exception e, string category, string subcategory);
    }
}
