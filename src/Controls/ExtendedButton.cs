/*
 * A Button subclass that adds nothing to the base Button.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedButton : Button
    {
        public ExtendedButton()
        {

        }
    }
}
