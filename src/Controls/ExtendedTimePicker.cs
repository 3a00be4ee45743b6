/*
 * A TimePicker subclass that adds nothing to the base TimePicker.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedTimePicker : TimePicker
    {
        public ExtendedTimePicker()
        {
            
        }
    }
}
