namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// Raised by BufferPool after it has allocated a further memory block.
    /// </summary>
    internal delegate void OnNewBlockAllocatedDelegate();
}
