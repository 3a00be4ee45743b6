/*
 * A ViewCell that adds a two-way bindable BackgroundColor defaulting to Transparent. Any exception
 * raised while reading or writing it is logged through Crash.Log and then rethrown.
 */
using System;
using System.Reflection;
using FENLEVIA.App.Abstractions.Services;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedViewCell : ViewCell, ICrash
    {
        public ExtendedViewCell()
        {

        }

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor",
                                                                                                   typeof(Color),
                                                                                                   typeof(ExtendedViewCell),
                                                                                                   Color.Transparent,
                                                                                                   BindingMode.TwoWay);

        public Color BackgroundColor
        {
            get
            {
                try
                {
                    return (Color)GetValue(BackgroundColorProperty);
                }
                catch (Exception e)
                {
                    // GetCurrentMethod gives the accessor's name, such as get_BackgroundColor, so
                    // the log tells reads from writes. The bare throw keeps the original stack
                    // trace.
                    LogCrash(e, MethodInfo.GetCurrentMethod().Name);
                    throw;
                }
            }
            set
            {
                try
                {
                    SetValue(BackgroundColorProperty, value);
                }
                catch (Exception e)
                {
                    // Here the logged name is the setter's, such as set_BackgroundColor.
                    LogCrash(e, MethodInfo.GetCurrentMethod().Name);
                    throw;
                }
            }
        }




        /// <summary>
        /// Logs under the runtime type name, so a subclass instance reports its own class name, and
        /// passes subCategory through unchanged.
        /// </summary>
        public void LogCrash(Exception e, string subCategory)
        {
            Utilities.Helpers.Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
