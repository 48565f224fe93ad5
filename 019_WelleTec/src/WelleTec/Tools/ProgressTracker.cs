/*
 * Reports progress as an integer percentage inside a band between startingPercentage and
 * endingPercentage, measured by ticks against ExpectedTicks or by elapsed time against
 * ExpectedDuration, whichever was set last. A child tracker attached with SetSubTracker refines
 * the value between the current point and the point interpolateTicks or interpolateTime further
 * on, and its Updated events are forwarded through this tracker. Without a child, a nonzero
 * defaultDuration blends toward that further point as time passes. Updated fires only after the
 * tracker leaves None, through Start or, in Automatic mode, the first setting of ExpectedTicks,
 * ExpectedDuration or Message.
 */
using System;

namespace WelleTec.Tools.UI
{
    public class ProgressTracker
    {
        readonly ProgressTrackerStartMode startMode;
        readonly float startingPercentage;
        readonly float endingPercentage;
        readonly TimeSpan defaultDuration;

        /// <summary>
        /// Ordered bounds of the band whichever end is the start; zero progress always maps to
        /// minPercentage.
        /// </summary>
        readonly float minPercentage;
        readonly float maxPercentage;
        readonly float percentageRange;

        TimeSpan expectedDuration = TimeSpan.Zero;
        int expectedTicks;
        int currentTicks;
        DateTime startingTime;
        State state;
        /// <summary>
        /// TickBased, the first member, until ExpectedDuration is assigned.
        /// </summary>
        CalculationMode mode;
        string message;
        ProgressTracker subTracker;
        /// <summary>
        /// Guards subTracker and the interpolation settings; Monitor locks are re-entrant, so
        /// getters holding it can still call IsSubTrackerActive.
        /// </summary>
        readonly object subTrackerLock = new object();
        int interpolateTicks;
        TimeSpan interpolateTime;

        public ProgressTracker(ProgressTrackerStartMode startMode, float startingPercentage, float endingPercentage, TimeSpan defaultDuration)
        {
            this.startMode = startMode;
            this.startingPercentage = startingPercentage;
            this.endingPercentage = endingPercentage;
            this.defaultDuration = defaultDuration;

            minPercentage = Math.Min(startingPercentage, endingPercentage);
            maxPercentage = Math.Max(startingPercentage, endingPercentage);
            percentageRange = maxPercentage - minPercentage;
        }

        /// <summary>
        /// Unhooks the previous child before swapping so it no longer raises updates here.
        /// trackerTicks or trackerTime is the stretch of this tracker's own progress over which the
        /// child's percentage is spread; passing null just detaches.
        /// </summary>
        public void SetSubTracker(ProgressTracker tracker, int trackerTicks, TimeSpan trackerTime)
        {
            lock (subTrackerLock)
            {
                if (subTracker != null)
                {
                    subTracker.Updated -= subTracker_Updated;
                }
                subTracker = tracker;
                interpolateTicks = trackerTicks;
                interpolateTime = trackerTime;
                if (subTracker != null)
                {
                    subTracker.Updated += new ProgressTrackerEventHandler(subTracker_Updated);
                }
            }
        }

        public void ClearSubTracker()
        {
            lock (subTrackerLock)
            {
                if (subTracker != null)
                {
                    subTracker.Updated -= subTracker_Updated;
                }
                subTracker = null;
            }
        }

        public bool IsSubTrackerActive
        {
            get
            {
                lock (subTrackerLock)
                {
                    // A child that has never started counts as inactive, so its percentage is
                    // ignored.
                    bool active = (subTracker != null && subTracker.state != State.None);
                    return active;
                }
            }
        }

        public string GetSubTrackerMessage()
        {
            lock (subTrackerLock)
            {
                if (IsSubTrackerActive)
                {
                    return subTracker.Message;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool GetSubTrackerCurrentPercentage(out int percentage)
        {
            lock (subTrackerLock)
            {
                if (IsSubTrackerActive)
                {
                    percentage = subTracker.CurrentPercentage;
                    return true;
                }
                else
                {
                    percentage = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Forwards child changes as this tracker's own update, suppressed while this tracker is
        /// still in None.
        /// </summary>
        void subTracker_Updated(ProgressTracker tracker)
        {
            DoUpdatedEvent();
        }

        public bool IsTimeBased
        {
            get
            {
                lock (subTrackerLock)
                {
                    // Also true when only the attached child is time-based.
                    bool timeBased = (mode == CalculationMode.TimeBased || (subTracker != null && subTracker.IsTimeBased));
                    return timeBased;
                }
            }
        }

        /// <summary>
        /// changed holds whether the tracker was already started; only a transition into Started,
        /// from None or Ended, resets startingTime and raises Updated, so repeated calls keep the
        /// original start time.
        /// </summary>
        public void Start()
        {
            bool changed = state == State.Started;
            state = State.Started;
            if (!changed)
            {
                startingTime = DateTime.Now;
                DoUpdatedEvent();
            }
        }

        /// <summary>
        /// Raises Updated only on the first call; afterwards CurrentPercentage reports
        /// EndingPercentage rounded.
        /// </summary>
        public void End()
        {
            if (state != State.Ended)
            {
                state = State.Ended;
                DoUpdatedEvent();
            }
        }

        public int ExpectedTicks
        {
            get { return expectedTicks; }
            // Switches to tick-based calculation. In Automatic mode the first assignment also
            // starts the tracker, so Updated is raised twice: from Start and here.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Cannot be negative.");
                }
                mode = CalculationMode.TickBased;
                expectedTicks = value;
                if (startMode == ProgressTrackerStartMode.Automatic && state == State.None)
                {
                    Start();
                }
                DoUpdatedEvent();
            }
        }

        public int CurrentTicks
        {
            get { return currentTicks; }
            // Not clamped here; CalculatePercentage limits ticks to 0..ExpectedTicks.
            set
            {
                currentTicks = value;
                DoUpdatedEvent();
            }
        }

        public TimeSpan ExpectedDuration
        {
            get
            {
                return expectedDuration;
            }
            set
            {
                mode = CalculationMode.TimeBased;
                expectedDuration = value;
                if (startMode == ProgressTrackerStartMode.Automatic && state == State.None)
                {
                    Start();
                }
                DoUpdatedEvent();
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                if (startMode == ProgressTrackerStartMode.Automatic && state == State.None)
                {
                    Start();
                }
                DoUpdatedEvent();
            }
        }

        /// <summary>
        /// After End the value is fixed at EndingPercentage. Otherwise the base comes from ticks or
        /// elapsed time, and interpolateTo is the value one child step further on. An active child
        /// picks a point between them: base 20, interpolateTo 40, child at 50 gives 30. Without a
        /// child, defaultDuration supplies the weight as elapsed over defaultDuration clamped to
        /// 0..1, so 5 s of 10 s also gives 30.
        /// </summary>
        public int CurrentPercentage
        {
            get
            {
                int val;

                if (state == State.Ended)
                {
                    val = (int)Math.Round(EndingPercentage);
                }
                else
                {
                    if (mode == CalculationMode.TickBased)
                    {
                        val = CalculatePercentage(currentTicks);
                    }
                    else
                    {
                        val = CalculatePercentage(DateTime.Now);
                    }

                    int interpolateTo;
                    if (mode == CalculationMode.TickBased)
                    {
                        interpolateTo = CalculatePercentage(currentTicks + interpolateTicks);
                    }
                    else
                    {
                        interpolateTo = CalculatePercentage(DateTime.Now + interpolateTime);
                    }

                    int subPercent;
                    if (GetSubTrackerCurrentPercentage(out subPercent))
                    {
                        int subVal = val;
                        val = Interpolate(subVal, interpolateTo, subPercent);
                    }
                    else if (defaultDuration != TimeSpan.Zero)
                    {
                        int timeVal = val;
                        double weight = Math.Max(0.0, Math.Min((DateTime.Now - startingTime).TotalSeconds / defaultDuration.TotalSeconds, 1.0));
                        val = Interpolate(timeVal, interpolateTo, (int)Math.Round(weight * 100));
                    }
                }

                return val;
            }
        }

        int CalculatePercentage(DateTime time)
        {
            return CalculatePercentage(time, expectedDuration);
        }

        /// <summary>
        /// Elapsed time since Start is capped at the duration and scaled into the band: band 10 to
        /// 50, duration 20 s, 5 s elapsed gives 10 + 0.25 × 40 = 20. A zero duration pins the
        /// result at minPercentage.
        /// </summary>
        int CalculatePercentage(DateTime time, TimeSpan duration)
        {
            TimeSpan timeSpan = (time - startingTime);
            double totalSeconds = timeSpan.TotalSeconds;
            double durationSeconds = duration.TotalSeconds;

            if (totalSeconds > durationSeconds)
            {
                totalSeconds = durationSeconds;
            }

            float percentage;

            if (durationSeconds > 0)
            {
                percentage = minPercentage + (float)(totalSeconds / durationSeconds) * percentageRange;
            }
            else
            {
                percentage = minPercentage;
            }

            return (int)Math.Round(percentage);
        }

        /// <summary>
        /// Ticks are clamped to 0..expectedTicks; 2 of 8 ticks in a 10 to 50 band gives 20, and
        /// ExpectedTicks 0 gives minPercentage.
        /// </summary>
        int CalculatePercentage(int ticks)
        {
            if (ticks < 0)
            {
                ticks = 0;
            }

            if (ticks > expectedTicks)
            {
                ticks = expectedTicks;
            }

            float percentage;

            if (expectedTicks > 0)
            {
                percentage = minPercentage + ((float)ticks / (float)expectedTicks) * percentageRange;
            }
            else
            {
                percentage = minPercentage;
            }

            return (int)Math.Round(percentage);
        }

        /// <summary>
        /// Linear blend with percent read as 0 to 100, rounded to the nearest integer.
        /// </summary>
        static int Interpolate(int val1, int val2, int percent)
        {
            float diff = val2 - val1;
            return (int)Math.Round(val1 + diff * (percent / 100F));
        }

        public float StartingPercentage
        {
            get { return startingPercentage; }
        }

        public float EndingPercentage
        {
            get { return endingPercentage; }
        }

        public event ProgressTrackerEventHandler Updated;

        /// <summary>
        /// Single gate for notifications: nothing is raised before the first Start.
        /// </summary>
        void DoUpdatedEvent()
        {
            if (state != State.None)
            {
                OnUpdated();
            }
        }

        /// <summary>
        /// Copying the delegate to a local keeps a handler removed on another thread between the
        /// null check and the call from causing a null invocation.
        /// </summary>
        protected virtual void OnUpdated()
        {
            ProgressTrackerEventHandler handler = Updated;
            if (handler != null)
            {
                handler(this);
            }
        }

        enum CalculationMode
        {
            TickBased,
            TimeBased
        }

        enum State
        {
            None,
            Started,
            Ended
        }
    }
}
