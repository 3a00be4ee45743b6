/*
 * Event arguments describing one sync step: the item name, whether it completed, whether it
 * succeeded, and the SyncAtividadeOnlineFailed flag. Success defaults to true and the flag
 * defaults to false.
 */
using System;

namespace FENLEVIA.App.Controls
{
    public class ExtendedSyncEventArgs : EventArgs
    {
        public string Item { get; set; }
        public bool Success { get; set; }
        public bool Completed { get; set; }
        public bool SyncAtividadeOnlineFailed { get; set; }

        public ExtendedSyncEventArgs(bool completed, string item, bool success = true, bool syncAtividadeOnlineFailed = false)
        {
            Completed = completed;
            Item = item;
            Success = success;
            SyncAtividadeOnlineFailed = syncAtividadeOnlineFailed;
        }
    }
}
