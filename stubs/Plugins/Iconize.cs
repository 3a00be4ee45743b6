// Stand-in for the package Xam.Plugin.Iconize with its FontAwesome module (namespaces
// Plugin.Iconize, Plugin.Iconize.Fonts and Plugin.Iconize.Forms). It is not the real package: it
// holds only what the app calls. The app draws its icons with Labels in the "FontAwesome" font, so
// the modules only need to be registrable.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Plugin.Iconize;

namespace Plugin.Iconize
{
    /// <summary>
    /// An icon font that can be registered with <see cref="Iconize.With(IIconModule)"/>.
    /// </summary>
    public interface IIconModule
    {
    }

    /// <summary>
    /// Entry point of the icon plugin.
    /// </summary>
    public static class Iconize
    {
        /// <summary>
        /// Starts a registration with the given module; further modules are added through the
        /// returned object's <see cref="IconModuleRegistration.With(IIconModule)"/>.
        /// </summary>
        public static IconModuleRegistration With( IIconModule module )
        {
            return new IconModuleRegistration().With( module );
        }
    }

    /// <summary>
    /// The modules registered in one chain of With calls, in call order.
    /// </summary>
    public sealed class IconModuleRegistration
    {
        private readonly List<IIconModule> _modules = new List<IIconModule>();

        internal IconModuleRegistration()
        {
        }

        public IReadOnlyList<IIconModule> Modules => new ReadOnlyCollection<IIconModule>( _modules );

        public IconModuleRegistration With( IIconModule module )
        {
            if ( module == null )
                throw new ArgumentNullException( nameof( module ) );

            _modules.Add( module );
            return this;
        }
    }
}

namespace Plugin.Iconize.Fonts
{
    public class FontAwesomeRegularModule : IIconModule
    {
    }

    public class FontAwesomeBrandsModule : IIconModule
    {
    }

    public class FontAwesomeSolidModule : IIconModule
    {
    }
}

namespace Plugin.Iconize.Forms
{
    // The app imports this namespace but uses nothing from it; a namespace in a referenced assembly
    // exists only through its types.
    internal static class NamespaceMarker
    {
    }
}
