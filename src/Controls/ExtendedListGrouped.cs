/*
 * An ExtendedList with an order number and a group key. List returns the instance itself.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FENLEVIA.App.Controls
{
    public class ExtendedListGrouped<T> : ExtendedList<T>
    {
        public int Ordem { get; set; }
        public string GroupBy { get; set; }

        public ExtendedList<T> List { get { return this; } }
    }

}
