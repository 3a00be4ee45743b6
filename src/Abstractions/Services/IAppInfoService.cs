/*
 * Exposes the application's Build and Version as read-only strings.
 */
using System;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAppInfoService
    {
        string Build { get; }
        string Version { get; }
    }
}
