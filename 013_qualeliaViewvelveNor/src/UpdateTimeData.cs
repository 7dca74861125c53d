/*
 * Immutable pair of a line's time and whether the line is moving, set once in the constructor and
 * exposed through read-only properties.
 */
using System;

namespace qualelia.View.velveNor
{
    internal struct UpdateTimeData
    {
        private readonly DateTime _lineTime;
        private readonly bool _isMoving;

        public DateTime LineTime {
            get { return _lineTime; }
        }
        public bool IsMoving
        {
            get { return _isMoving; }
        }

        public UpdateTimeData(DateTime lineTime, bool isMoving)
        {
            _lineTime = lineTime;
            _isMoving = isMoving;
        }
    }
}
