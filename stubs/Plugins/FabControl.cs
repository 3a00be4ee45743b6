// Stand-in for the package Refractored.FabControl (namespace Refractored.FabControl). It is not the
// real package: the app only declares a field of this type, so the view has no member of its own.

using Xamarin.Forms;

namespace Refractored.FabControl
{
    public class FloatingActionButtonView : View
    {
    }
}
