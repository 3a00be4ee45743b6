/*
 * Declares four bindable properties: three colours and a header text size. Each is backed by a
 * static BindableProperty and read and written through GetValue and SetValue, so it accepts
 * bindings and styles like any Forms property. The class itself only stores the values; nothing
 * here reads them.
 */
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// TableView with bindable colours and text size for the section headers; a platform renderer
    /// draws the headers with them.
    /// </summary>
    public class ExtendedTableView : TableView
    {
        /// <summary>
        /// Adds no setup of its own.
        /// </summary>
        public ExtendedTableView()
        {

        }

        /// <summary>
        /// The name string must match the CLR property below for bindings and XAML to find it.
        /// Color.Default leaves the colour to the platform's own default.
        /// </summary>
        public static readonly BindableProperty GroupHeaderTextColorProperty = BindableProperty.Create("GroupHeaderTextColor",
                                                                                                         typeof(Color),
                                                                                                         typeof(ExtendedTableView),
                                                                                                         Color.Default);

        /// <summary>
        /// Same pattern as the text colour, for the divider under each header.
        /// </summary>
        public static readonly BindableProperty GroupHeaderDividerColorProperty = BindableProperty.Create("GroupHeaderDividerColor",
                                                                                                            typeof(Color),
                                                                                                            typeof(ExtendedTableView),
                                                                                                            Color.Default);

        /// <summary>
        /// Registered with a capital G in BackGround; the CLR property matches it, and renaming
        /// only one of them breaks bindings.
        /// </summary>
        public static readonly BindableProperty GroupHeaderBackGroundColorProperty = BindableProperty.Create("GroupHeaderBackGroundColor",
                                                                                                               typeof(Color),
                                                                                                               typeof(ExtendedTableView),
                                                                                                               Color.Default);

        /// <summary>
        /// default(int) is 0, so an unset size reads as 0; an int has no "platform default" value
        /// the way Color.Default does.
        /// </summary>
        public static readonly BindableProperty GroupHeaderTextSizeProperty = BindableProperty.Create("GroupHeaderTextSize",
                                                                                                        typeof(int),
                                                                                                        typeof(ExtendedTableView),
                                                                                                        default(int));

        public Color GroupHeaderTextColor
        {
            get { return (Color)GetValue(GroupHeaderTextColorProperty); }
            set { SetValue(GroupHeaderTextColorProperty, value); }
        }

        public Color GroupHeaderDividerColor
        {
            get { return (Color)GetValue(GroupHeaderDividerColorProperty); }
            set { SetValue(GroupHeaderDividerColorProperty, value); }
        }

        public Color GroupHeaderBackGroundColor
        {
            get { return (Color)GetValue(GroupHeaderBackGroundColorProperty); }
            set { SetValue(GroupHeaderBackGroundColorProperty, value); }
        }

        /// <summary>
        /// The getter unboxes the stored value, which the property's int type guarantees.
        /// </summary>
        public int GroupHeaderTextSize
        {
            get { return (int)GetValue(GroupHeaderTextSizeProperty); }
            set { SetValue(GroupHeaderTextSizeProperty, value); }
        }
    }
}
