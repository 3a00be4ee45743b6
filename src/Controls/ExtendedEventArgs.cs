/*
 * Event arguments that carry either a changed property name or a sync progress value with its
 * message, depending on which constructor builds them.
 */
using System;

namespace FENLEVIA.App.Controls
{
    public class ExtendedEventArgs : EventArgs
    {
        public string PropertyName { get; set; }

        public double SyncProgress { get; set; }
        public string SyncProgressMessage { get; set; }

        public ExtendedEventArgs(string s)
        {
            PropertyName = s;
        }

        public ExtendedEventArgs(double progress, string message)
        {
            SyncProgress = progress;
            SyncProgressMessage = message;
        }
    }
}
