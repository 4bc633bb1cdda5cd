namespace CyneRix.SDLWinMgr.aedGUI {
    /// <summary>
    /// Raises TimerAlarm every AlarmTime milliseconds on the widget event path, from Start until
    /// Stop or Dispose.
    /// </summary>
    public class aedTimer : aedObject {
        /// <summary>
        /// Is the timer currently running?
        /// </summary>
        bool isEnabled;

        /// <summary>
        /// Time (in milliseconds) for when the timer alarms.
        /// </summary>
        uint alarmTime;

        /// <summary>
        /// Actual windows timer.
        /// </summary>
        System.Timers.Timer timerID;

        /// <summary>
        /// Time (in milliseconds) for when the timer alarms.
        /// </summary>
        public uint AlarmTime { get { return alarmTime; } set { alarmTime = value; } }

        public bool IsEnabled { get { return isEnabled; } }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start() {
            // Calling Start while running does nothing, so a new AlarmTime only applies after Stop
            // and Start. Zero never starts, and IsEnabled stays false.
            if (isEnabled) return;
            if (alarmTime > 0) {
                isEnabled = true;
                // A fresh Timer is built on each start, because Stop disposes the previous one.
                timerID = new System.Timers.Timer(alarmTime);
                timerID.Elapsed += new System.Timers.ElapsedEventHandler(raiseTickEvent);
                timerID.Start();
            }
        }

        // The alarm comes on a thread-pool thread: it holds the lock that the program's loop holds while it
        // handles events and renders, so that handlers may change widgets; none comes after Stop().
        private void raiseTickEvent(object sender, System.Timers.ElapsedEventArgs args) {
            lock (typeof(aedApplication)) {
                if (isEnabled) RaiseEvent(aedEvents.TimerAlarm, this, null);
            }
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop() {

            if (!isEnabled) return;
            // The flag is cleared first, so an alarm already waiting on the lock sees it false and
            // does not raise.
            isEnabled = false;
            timerID.Stop();
            timerID.Elapsed -= new System.Timers.ElapsedEventHandler(raiseTickEvent);
            timerID.Dispose();
            timerID = null;
        }
        /// <summary>
        /// Stopping before the base dispose keeps the pool thread from raising on a disposed
        /// object.
        /// </summary>
        protected override void Dispose(bool isDisposing) {
            Stop();
            base.Dispose(isDisposing);
        }
    }
}
