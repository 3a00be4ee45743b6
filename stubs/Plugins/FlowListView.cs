// Stand-in for the package DLToolkit.Forms.Controls.FlowListView (namespace
// DLToolkit.Forms.Controls). It is not the real package: it holds only what the app calls. Each item
// of FlowItemsSource becomes one row, shown with FlowColumnTemplate.

using System.Collections;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof( FlowItemsSource ),
            typeof( IEnumerable ),
            typeof( FlowListView ),
            null,
            propertyChanged: ( bindable, oldValue, newValue ) => ( (FlowListView)bindable ).ItemsSource = (IEnumerable)newValue );

        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(
            nameof( FlowColumnCount ),
            typeof( int ),
            typeof( FlowListView ),
            1,
            validateValue: ( bindable, value ) => (int)value > 0 );

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(
            nameof( FlowColumnTemplate ),
            typeof( DataTemplate ),
            typeof( FlowListView ),
            null,
            propertyChanged: ( bindable, oldValue, newValue ) => ( (FlowListView)bindable ).UpdateItemTemplate( (DataTemplate)newValue ) );

        public FlowListView( ListViewCachingStrategy cachingStrategy )
            : base( cachingStrategy )
        {
        }

        /// <summary>
        /// Called once at start-up by the app; there is nothing to set up.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// The items; setting it also sets ItemsSource to the same list.
        /// </summary>
        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue( FlowItemsSourceProperty );
            set => SetValue( FlowItemsSourceProperty, value );
        }

        public int FlowColumnCount
        {
            get => (int)GetValue( FlowColumnCountProperty );
            set => SetValue( FlowColumnCountProperty, value );
        }

        /// <summary>
        /// The template of one item. Each row is a ViewCell whose View comes from this template (a
        /// template that makes a Cell is used as is).
        /// </summary>
        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue( FlowColumnTemplateProperty );
            set => SetValue( FlowColumnTemplateProperty, value );
        }

        private void UpdateItemTemplate( DataTemplate columnTemplate )
        {
            if ( columnTemplate == null || columnTemplate is DataTemplateSelector )
            {
                ItemTemplate = null;
                return;
            }

            ItemTemplate = new DataTemplate( () =>
            {
                var content = columnTemplate.CreateContent();
                if ( content is Cell cell )
                    return cell;

                return new ViewCell { View = content as View };
            } );
        }
    }
}
