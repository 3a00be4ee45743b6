using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// Adds nothing to TextCell; as a distinct type it can be matched separately, e.g. by a
    /// platform renderer.
    /// </summary>
    public class ExtendedTextCell : TextCell
    {
        public ExtendedTextCell()
        {

        }
    }
}
