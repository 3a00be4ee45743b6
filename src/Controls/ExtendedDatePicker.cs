/*
 * A DatePicker subclass that adds nothing to the base DatePicker.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedDatePicker : DatePicker
    {
        public ExtendedDatePicker()
        {
            
        }
    }
}
