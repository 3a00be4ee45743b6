/*
 * An Entry subclass that adds nothing to the base Entry.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedEntry : Entry
    {
        public ExtendedEntry()
        {

        }
    }
}
