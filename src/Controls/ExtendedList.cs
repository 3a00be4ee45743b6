/*
 * A list that raises OnAdd after Add or AddRange. These methods hide the base ones rather than
 * override them, so calls made through a List<T> reference raise nothing.
 */
using System;
using System.Collections.Generic;

namespace FENLEVIA.App.Controls
{
    public class ExtendedList<T> : List<T>
    {
        public event EventHandler OnAdd;

        public new void Add(T item)
        {
            base.Add(item);
            OnAdd?.Invoke(this, EventArgs.Empty);
        }

        public new void AddRange(IEnumerable<T> item)
        {
            base.AddRange(item);
            OnAdd?.Invoke(this, EventArgs.Empty);
        }
    }
}
