/*
 * Logs an exception with its crash category, its subcategory, and user and company context.
 */
using System;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ILogService
    {
        void Log(Exception e, string crashCategory, string crashSubCategory, string userName, string userEmail, string empresa);
    }
}
