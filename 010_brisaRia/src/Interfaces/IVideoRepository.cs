using System.Collections.Generic;

namespace brisaRia.Interfaces
{
    public interface IVideoRepository
    {
        /// <summary>Takes the given cameras as the whole collection; returns the names of those removed.</summary>
        List<string> UpdateCameras(IRtspReadyCamera[] cameras);
        void RemoveCamera(string name);
        IRtspReadyCamera GetCameraByName(string name);
    }
}
