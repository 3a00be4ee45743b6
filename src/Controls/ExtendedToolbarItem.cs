/*
 * A ToolbarItem subclass that adds nothing to the base ToolbarItem.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedToolbarItem : ToolbarItem
    {
        public ExtendedToolbarItem()
        {
            
        }
    }
}
