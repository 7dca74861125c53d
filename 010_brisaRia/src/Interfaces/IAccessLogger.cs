/*
 * Records access events as a level, a source and name–value pairs.
 */
using System;
using System.Collections.Generic;
using qualelia.Logging;

namespace brisaRia.Interfaces
{
    public interface IAccessLogger
    {
        void Log(Level level, string source, List<Tuple<string, string>> attributes);
    }
}
