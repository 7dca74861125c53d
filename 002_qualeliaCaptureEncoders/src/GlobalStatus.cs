/*
 * Int-backed status; default zero reads as Unloaded, later members count up implicitly.
 */
namespace qualelia.Capture.Encoders
{
    internal enum GlobalStatus : int 
    {
        Unloaded = 0,
        Loading,
        Ready,
        Unloading,
        Error
    };

    
}
