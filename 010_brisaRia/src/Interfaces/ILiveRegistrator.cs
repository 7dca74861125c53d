namespace brisaRia.Interfaces
{
    /// <summary>Licence slots for live sessions.</summary>
    public interface ILiveRegistrator
    {
        /// <summary>Takes a slot; false when none is free.</summary>
        bool RegisterLiveSession();
        void UnregisterLiveSession();
    }
}
