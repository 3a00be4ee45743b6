/*
 * A Label subclass that adds nothing to the base Label.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedLabel : Label
    {
        public ExtendedLabel()
        {

        }
    }
}
