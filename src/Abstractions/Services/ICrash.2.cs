/*
 * Crash logging contract that takes an exception and only a subcategory.
 */
using System;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface ICrash
    {
        void LogCrash(Exception e, string subCategory);
    }
}
