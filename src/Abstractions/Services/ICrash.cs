/*
 * Contract for reporting a caught exception with an optional subcategory.
 */
using System;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ICrash
    {
        void LogCrash(Exception e, string subCategory = null);
    }
}
