/*
 * Carries the kind of notification a player sends to its monitor, plus an optional untyped extra
 * value; the parameterless constructor sets the action to NotifyAction.NONE.
 */
using System;

namespace qualelia.CaptureCAM.Synchronization
{
    public class SyncMonitorNotifyArgs
    {
        private NotifyAction action;
        public NotifyAction Action
        {
            get { return action; }
            set { action = value; }
        }

        private Object extra;
        public Object Extra
        {
            get { return extra; }
            set { extra = value; }
        }

        public SyncMonitorNotifyArgs(NotifyAction action)
        {
            this.action = action;
        }

        public SyncMonitorNotifyArgs()
        {
            this.action = NotifyAction.NONE;
        }
    }
}
