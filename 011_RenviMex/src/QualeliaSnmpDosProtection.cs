using System;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RenviMex
{
    public class QualeliaSnmpIsBannedException : InvalidOperationException
    {
        public QualeliaSnmpIsBannedException() : base("Is in banned state because of a DOS-attack or a misuse") { }
    }

    public class BanStartedEventArgs : EventArgs
    {
        public uint ActionsPerformed { get; set; }
        public double ActionsPerSecond { get; set; }
        public TimeSpan MonitoringPeriod { get; set; }
        public TimeSpan BanDuration { get; set; }
    }

    /// <summary>
    /// Counts actions per monitoring period and blocks further counting for a fixed time once the
    /// count exceeds a limit; the ban timer then restarts monitoring.
    /// </summary>
    public class QualeliaSnmpDosProtection : IDisposable
    {
        #region MEMBERS
        public delegate void BanStartedDelegate(uint actionsPerformed, 
            double actionsPerSecond, TimeSpan monitoringPeriod, TimeSpan banDuration);
        public event EventHandler<BanStartedEventArgs> BanStarted;

        public delegate void BanEndedDelegate();
        public event EventHandler BanEnded;

        #region private
        uint _maxActionsPerPeriod = 1000;
        uint _counter;
        
        private bool _enabled = true;
        private DateTime _startTime = DateTime.Now;

        #region timers
        readonly Timer _monitoringTimer = new Timer();
        readonly Timer _banTimer = new Timer();
        #endregion timers
        #endregion private
        #endregion members


        #region PROPERTIES

        /// <summary>
        /// State
        /// </summary>
        public bool IsBanned { get; private set; }
        #endregion PROPERTIES

        /// <summary>
        /// Default constructor. Monitoring default interval 1000ms; ban duration 5000ms; maxRequestsInSec 1000/sec
        /// </summary>
        public QualeliaSnmpDosProtection()
        {
            IsBanned = false;
            _monitoringTimer.AutoReset = true;
            _monitoringTimer.Elapsed += MonitoringTimer_Elapsed;
            _monitoringTimer.Interval = 1000;
            _monitoringTimer.Start();

            _banTimer.Enabled = false;
            _banTimer.AutoReset = false;
            _banTimer.Elapsed += BanTimer_Elapsed;
            _banTimer.Interval = 5000;
        }

        /// <summary>
        /// Customized constructor.
        /// </summary>
        public QualeliaSnmpDosProtection(double maxActionsPerSecond, TimeSpan monitoringPeriod, TimeSpan banDuration) : this()
        {
            Config(maxActionsPerSecond, monitoringPeriod, banDuration);
        }

        /// <summary>
        /// Changing monitoring parameters
        /// </summary>
        /// <param name="monitoringPeriod"> monitoring cycle time; should be more then 0.005 sec</param>
        /// <param name="banDuration">the time to ban the requests; after that will be done monitoring cycle start; should be more then 0.1 sec</param>
        /// <param name="maxActionsPerSecond"> maximum what allow number of requests per sec; should be more then 1/sec</param>
        public void Config(double maxActionsPerSecond , TimeSpan monitoringPeriod, TimeSpan banDuration)
        {
            if (monitoringPeriod < TimeSpan.FromMilliseconds(5)) 
                throw new ArgumentException("Value is negative or too small", "monitoringPeriod");
            if(banDuration < TimeSpan.FromMilliseconds(100)) 
                throw new ArgumentException("Value is negative or too small", "banDuration");
            if (maxActionsPerSecond < 1)
                throw new ArgumentException("Value is negative or too small", "maxActionsPerSecond");

            _monitoringTimer.Interval = monitoringPeriod.TotalMilliseconds;
            _banTimer.Interval = banDuration.TotalMilliseconds;
            // Example: 1000 per second with a 0.5 s period allows 500 actions per period; the cast
            // truncates any fraction.
            _maxActionsPerPeriod = (uint)(maxActionsPerSecond * (double)(monitoringPeriod.TotalSeconds));
            ResetCounters();
        }

        /// <summary>
        ///  Turn on/off the feature. Also you can turn off input requests in you code, the output is not be affected
        ///  but not recommended It could help to workaround performance problems.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                _monitoringTimer.Enabled = _enabled;
                if (_enabled == false && IsBanned == true)
                {
                    // Disabling while banned runs the ban-end path at once, so IsBanned clears and
                    // BanEnded is raised.
                    BanTimer_Elapsed(null, null);
                }
            }
        }

        #region PRIVATE METHODS

        void ResetCounters()
        {
            _counter = 0;
            _startTime = DateTime.Now;
        }

        #endregion PRIVATE METHODS

        /// <summary>
        /// The counting event is performed by user code at every its action.
        /// The state of Banned takes place by exceeding the threshold that was set up at the current monitoring period.
        /// </summary>
        public void CountAction()
        {
            if (!Enabled) 
                return;

            if (IsBanned) 
                return;

            _counter++;

            // IsBanned becomes true at once, but the ban timer and the BanStarted event wait for
            // the next monitoring tick.
            if (_counter > _maxActionsPerPeriod)
            {
                IsBanned = true;
            }
        }

        #region TIMERS
        //----------------------- Monitoring timer ------------------------
        void MonitoringTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The monitoring timer stops so that counting stays frozen until the ban timer
            // restarts it.
            if (Enabled && (IsBanned || _counter > _maxActionsPerPeriod))
            {
                IsBanned = true;
                _monitoringTimer.Stop();
                _banTimer.Start();
                if (BanStarted != null)
                {
                    var period = DateTime.Now - _startTime;

                    // Keeps the division below finite when the clock has not moved.
                    if (period <= TimeSpan.Zero)
                        period = TimeSpan.FromMilliseconds(1);

                    var args = new BanStartedEventArgs()
                        {
                            ActionsPerformed = _counter, 
                            ActionsPerSecond = _counter / period.TotalSeconds,
                            MonitoringPeriod = period,
                            BanDuration= TimeSpan.FromMilliseconds(_banTimer.Interval)
                        };

                    BanStarted(this, args);   
                }
            }

            // Runs on every tick, so the limit applies per period and does not accumulate.
            ResetCounters();
        }

        void BanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            IsBanned = false;  
            ResetCounters();
            
            // Monitoring resumes only while the feature is enabled; the Enabled setter restarts it
            // later.
            if (Enabled) 
                _monitoringTimer.Start();

            _banTimer.Enabled = false;

            if(BanEnded != null)
                BanEnded(this, System.EventArgs.Empty);
        }

        #endregion TIMERS

        public override string ToString()
        {
            if(_enabled == false)
                return string.Format("Disabled [{0}] Mon={1}; Ban={2};", (IsBanned)?"BANNED":"ok", _monitoringTimer.Enabled,_banTimer.Enabled);

            var span = DateTime.Now - _startTime;

            double dur = span.TotalMilliseconds;
            // Floors the elapsed time at 1 ms so the rate does not divide by zero.
            if (dur < 1) dur = 1;

            return string.Format("[{0}] a{1}; el{2:f0}; aps{3:f0};", 
                (IsBanned) ? "BANNED" : "ok",
                _counter, 
                dur, 
                (_counter/dur*1000)) +
                $" Mon={_monitoringTimer.Enabled}; Ban={_banTimer.Enabled};";
        }

        #region IDisposable Members

        public void Dispose()
        {
            _monitoringTimer.Dispose();
            _banTimer.Dispose();
        }

        #endregion

    }
}
