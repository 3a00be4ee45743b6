/*
 * Couples an action delegate with a TipoExtendedEvent kind; Position is settable but the
 * constructor does not set it, so it starts at zero.
 */
using System;

namespace FENLEVIA.App.Models
{
    public class ExtendedEvent
    {
        public int Position { get; set; }
        public Action Method { get; set; }
        public TipoExtendedEvent Tipo { get; set; }

        public ExtendedEvent(Action method, TipoExtendedEvent tipo)
        {
            Method = method;
            Tipo = tipo;
        }
    }
}
