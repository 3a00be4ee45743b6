/*
 * An EntryCell subclass that adds nothing to the base EntryCell.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedEntryCell : EntryCell
    {
        public ExtendedEntryCell()
        {

        }
    }
}
