// Stand-in for the package Rg.Plugins.Popup (namespaces Rg.Plugins.Popup.Pages, .Animations, .Enums,
// .Interfaces.Animations, .Contracts, .Services and .Extensions). It is not the real package: it
// holds only what the app calls, plus what a test needs to drive popups without a platform (the
// popup stack and a simulated background tap). Nothing is drawn and nothing is animated: the
// navigation keeps a stack of popup pages and raises their appearing/disappearing events.

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Where a popup comes from or goes to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// The animation played when a popup opens and closes.
    /// </summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// A popup that scales in and out. The settings are kept; no animation is played.
    /// </summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.SinOut;

        public Easing EasingOut { get; set; } = Easing.SinIn;

        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page by <see cref="PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof( CloseWhenBackgroundIsClicked ),
            typeof( bool ),
            typeof( PopupPage ),
            true );

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof( Animation ),
            typeof( IPopupAnimation ),
            typeof( PopupPage ),
            null );

        /// <summary>
        /// Whether a tap on the background closes the popup (true by default).
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue( CloseWhenBackgroundIsClickedProperty );
            set => SetValue( CloseWhenBackgroundIsClickedProperty, value );
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue( AnimationProperty );
            set => SetValue( AnimationProperty, value );
        }

        /// <summary>
        /// What a tap on the background does: calls <see cref="OnBackgroundClicked"/> and, when it
        /// returns true, removes the page from <see cref="PopupNavigation.Instance"/>. The removal
        /// is complete when this returns.
        /// </summary>
        public void SendBackgroundClicked()
        {
            if ( OnBackgroundClicked() )
            {
                // RemovePageAsync finishes synchronously; waiting also rethrows a failure of the
                // page's OnDisappearing.
                PopupNavigation.Instance.RemovePageAsync( this ).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Called on a tap on the background; returning true closes the popup. The base returns
        /// <see cref="CloseWhenBackgroundIsClicked"/>.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The stack of open popups.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// The open popups, from the first opened to the top one (a snapshot).
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// Opens the popup: marks it platform-enabled (so its alerts complete), puts it on top of the
        /// stack, then raises its appearing.
        /// </summary>
        Task PushAsync( PopupPage page, bool animate = true );

        /// <summary>
        /// Closes the top popup; does nothing when no popup is open.
        /// </summary>
        Task PopAsync( bool animate = true );

        /// <summary>
        /// Takes the popup off the stack, then raises its disappearing. A page that is not on the
        /// stack is ignored.
        /// </summary>
        Task RemovePageAsync( PopupPage page, bool animate = true );
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Entry point of the popup navigation.
    /// </summary>
    public static class PopupNavigation
    {
        private static readonly IPopupNavigation _instance = new PopupNavigationStack();

        public static IPopupNavigation Instance => _instance;
    }

    /// <summary>
    /// Keeps the popups in a list guarded by a lock. Each operation does its work synchronously and
    /// returns a completed task; an exception thrown by the page's appearing/disappearing is given
    /// back in the task.
    /// </summary>
    internal sealed class PopupNavigationStack : IPopupNavigation
    {
        private readonly object _lock = new object();

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock ( _lock )
                {
                    return _stack.ToArray();
                }
            }
        }

        public Task PushAsync( PopupPage page, bool animate = true )
        {
            if ( page == null )
                return Task.FromException( new ArgumentNullException( nameof( page ) ) );

            lock ( _lock )
            {
                if ( _stack.Contains( page ) )
                    return Task.FromException( new InvalidOperationException( "The page is already on the popup stack." ) );

                // Without a platform, DisplayAlert on a page that is not platform-enabled never completes.
                page.IsPlatformEnabled = true;
                _stack.Add( page );
            }

            try
            {
                page.SendAppearing();
                return Task.CompletedTask;
            }
            catch ( Exception ex )
            {
                return Task.FromException( ex );
            }
        }

        public Task PopAsync( bool animate = true )
        {
            PopupPage top;
            lock ( _lock )
            {
                if ( _stack.Count == 0 )
                    return Task.CompletedTask;

                top = _stack[ _stack.Count - 1 ];
            }

            return RemovePageAsync( top, animate );
        }

        public Task RemovePageAsync( PopupPage page, bool animate = true )
        {
            if ( page == null )
                return Task.FromException( new ArgumentNullException( nameof( page ) ) );

            lock ( _lock )
            {
                if ( !_stack.Remove( page ) )
                    return Task.CompletedTask;
            }

            try
            {
                page.SendDisappearing();
                return Task.CompletedTask;
            }
            catch ( Exception ex )
            {
                return Task.FromException( ex );
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Closes the popup through <see cref="PopupNavigation.Instance"/>; the navigation it is
        /// called on is not used.
        /// </summary>
        public static Task RemovePopupPageAsync( this INavigation sender, PopupPage page, bool animate = true )
        {
            return PopupNavigation.Instance.RemovePageAsync( page, animate );
        }
    }
}
