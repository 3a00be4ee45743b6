using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace FENLEVIA.App.Controls
{
    /// <summary>
    /// A row of a multi-select list: the item and whether it is selected. IsSelected raises
    /// PropertyChanged, so a switch bound to it follows "select all".
    /// </summary>
    public class SelectableItemWrapper<T> : INotifyPropertyChanged
    {
        private bool _isSelected;

        public SelectableItemWrapper(T item)
        {
            Item = item;
        }

        public T Item { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class SelectableItemWrapperExtensions
    {
        /// <summary>
        /// Wraps each item, unselected, in a list built once, so selections made on the wrappers
        /// are kept when the result is read again.
        /// </summary>
        public static IEnumerable<SelectableItemWrapper<T>> ToSelectableItemWrapper<T>(this IEnumerable<T> list)
        {
            return list.Select(i => new SelectableItemWrapper<T>(i)).ToList();
        }
    }
}
