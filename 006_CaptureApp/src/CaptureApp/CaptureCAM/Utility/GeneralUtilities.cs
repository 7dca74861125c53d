/*
 * An empty utility class with only a default constructor.
 */
namespace qualelia.CaptureCAM.Utility
{
    public class GeneralUtilities
    {
        public GeneralUtilities()
        {
        }
    }
}
