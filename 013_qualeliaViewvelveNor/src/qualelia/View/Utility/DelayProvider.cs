// The view's data provider (qualelia.View.Utility): passes references to the host's provider and,
// between BeginRemoveReferences and EndRemoveReferences, holds removals back so a channel that is
// removed and added again in the same change keeps its reference.
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    public class DelayProvider : IDataProvider2
    {
        private readonly IViewHost host;
        private int removeCounter;
        private readonly List<string> delayedRemoves = new List<string>();

        public DelayProvider(IViewHost host)
        {
            this.host = host;
        }

        private IDataProvider Provider
        {
            get { return host == null ? null : host.DataProvider; }
        }

        private IDataProvider2 Provider2
        {
            get { return (host as IViewHost3)?.GetService(typeof(IDataProvider2)) as IDataProvider2; }
        }

        public IChannelInfo[] AddReferences(string[] ids)
        {
            IDataProvider provider = Provider;
            return provider == null ? null : provider.AddReferences(ids);
        }

        public bool AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            infos = null;
            IDataProvider2 provider = Provider2;
            return provider != null && provider.AddReferencesEx(ids, out infos);
        }

        public void RemoveReferences(params string[] ids)
        {
            if (ids == null || ids.Length == 0)
                return;
            if (removeCounter > 0)
            {
                delayedRemoves.AddRange(ids);
                return;
            }
            IDataProvider provider = Provider;
            if (provider != null)
                provider.RemoveReferences(ids);
        }

        /// <summary>
        /// Calls nest; the removals are sent when the outermost change ends.
        /// </summary>
        public void BeginRemoveReferences()
        {
            removeCounter++;
        }

        public void EndRemoveReferences()
        {
            if (removeCounter > 0)
                removeCounter--;
            if (removeCounter == 0 && delayedRemoves.Count > 0)
            {
                string[] ids = delayedRemoves.ToArray();
                delayedRemoves.Clear();
                RemoveReferences(ids);
            }
        }
    }

    /// <summary>
    /// The edges of a signal a trigger reacts to.
    /// </summary>
    [System.Flags]
    public enum Flank
    {
        None = 0,
        Up = 1,
        Down = 2,
        Both = Up | Down,
    }
}
