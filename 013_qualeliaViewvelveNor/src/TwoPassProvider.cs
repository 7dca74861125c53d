/*
 * Batches channel reference changes so that the data provider sees one call per direction. Callers
 * bracket their AddReference and RemoveReference calls with StartReferenceChange and
 * StopReferenceChange, and these brackets may nest. Only the outermost Stop sends the queued
 * additions, hands each requester its resolved channel through the ChannelInfo setter, then sends
 * the queued removals and empties the queues.
 */
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    internal class TwoPassProvider
    {
        private int changeCounter;
        private IDataProvider2 provider;
        List<string> removeIds;
        List<string> addIds;
        List<TwoPassProvidable> addObjects;

        public TwoPassProvider(IViewHost host)
        {
            if (host == null || host.DataProvider == null)
                throw new System.NullReferenceException();

            changeCounter = 0;
            // The provider stays null when the host doesn't offer IDataProvider2 through
            // IViewHost3; queued changes are then discarded at the outermost stop and requesters
            // receive no channel.
            this.provider = (host as IViewHost3)?.GetService(typeof(IDataProvider2)) as IDataProvider2;
            this.removeIds = new List<string>();
            this.addIds = new List<string>();
            this.addObjects = new List<TwoPassProvidable>();
        }

        public void StartReferenceChange()
        {
            // Starting a new outermost batch while changes are still queued throws, which catches
            // references that were queued outside any Start/Stop pair.
            if (changeCounter == 0)
            {
                //first start; we should have an empty provider
                if (removeIds.Count > 0 || addIds.Count > 0)
                    throw new System.NotSupportedException();   //we had some pending changes!
            }
            changeCounter++;
        }

        public void AddReference(string id, TwoPassProvidable obj)
        {
            addIds.Add(id);
            addObjects.Add(obj);
        }

        public void RemoveReference(string id)
        {
            removeIds.Add(id);
        }

        public void StopReferenceChange()
        {
            changeCounter--;            
            if (changeCounter < 0)
                throw new System.NotSupportedException();   // more stops than starts
            if (changeCounter == 0)
            {
                if (removeIds.Count > 0 || addIds.Count > 0)
                {
                    // do the provider calls
                    if (provider != null)
                    {
                        if (addIds.Count > 0)
                        {
                            IChannelInfo2[] infos = null;
                            // Results line up with addIds by index, so addObjects must stay
                            // parallel to addIds; a null result array gives every requester a null
                            // channel.
                            provider.AddReferencesEx(addIds.ToArray(), out infos);
                            for (int i = 0; i < addIds.Count; i++)
                            {
                                addObjects[i].ChannelInfo = (infos == null ? null : infos[i]);
                            }
                        }
                        if (removeIds.Count > 0)
                        {
                            provider.RemoveReferences(removeIds.ToArray());
                        }
                    }
                    addIds.Clear();
                    removeIds.Clear();
                    addObjects.Clear();
                }
            }
        }
    }
}
