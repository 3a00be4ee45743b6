/*
 * A ListView that adds a two-way bindable BottomPadding integer defaulting to zero. It also
 * exposes the base constructor that takes a caching strategy.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedListView : ListView
    {
        public ExtendedListView()
        {

        }

        public ExtendedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }		

        public int BottomPadding
        {
            get { return (int)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }
        public static readonly BindableProperty BottomPaddingProperty = BindableProperty.Create(
            "BottomPadding",
            typeof(int),
            typeof(ExtendedTableView),
            default(int),
            BindingMode.TwoWay);
    }
}
