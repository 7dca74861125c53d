/*
 * Takes text messages at a severity level, as Start is given.
 */
using qualelia.Logging;

namespace brisaRia.Interfaces
{
    public interface IValidationLogger
    {
        void Log(Level level, string message);
    }
}
