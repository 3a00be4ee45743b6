/*
 * A TableSectionBase subclass that adds nothing to its base.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedTableSection : TableSectionBase
    {
        public ExtendedTableSection()
        {

        }
    }
}
