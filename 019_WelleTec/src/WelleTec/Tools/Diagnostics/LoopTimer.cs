using System;
namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// This class is used for timing repeated actions. You create a LoopTimer instance
	/// then use it like this for every iteration of a repeating action:
	/// 
	/// using(looptimerinstance.Iteration()) {
	///     //timed code here
	/// }
	/// 
	/// The implementation associates certain calls with timing aspects so that its clear
	/// what's being timed as well as the counting of iterations.
	/// </summary>
	public class LoopTimer {

        /// <summary>
        /// The timer for each iteration (class)
        /// </summary>
        public class IterationTimer : IDisposable {
            /// <summary>
            /// Set to null after the first Dispose, so later Dispose calls do not end the iteration
            /// again.
            /// </summary>
            private LoopTimer _timer;

            /// <summary>
            /// Iteration timer constructor.
            /// </summary>
            /// <param name="timer"></param>
            public IterationTimer(LoopTimer timer) {
                _timer = timer;
                // Timing starts at construction, so it covers the body of the using block.
                _timer.StartIteration();
            }

            /// <summary>
            /// Disposer
            /// </summary>
            public void Dispose() {
                // Guards repeat disposal; only the first Dispose call records the iteration.
                if (_timer != null) {
                    _timer.EndIteration();
                }
                _timer = null;
            }
        }

        //our timing results node
		Performance.Profile.Result result;
        //our interface to the profiler
        Performance.Profile prof;
        //a collection of results
        Performance.Profile.ResultsCollection results = new Performance.Profile.ResultsCollection();

		/// <summary>
		/// We don't require a constructor at this time.
		/// </summary>
		public LoopTimer() {}


        /// <summary>
        /// Start capturing an iteration. This starts an iteration timer and assigns it's output 
        /// to the this (LoopTimer) objects Result instance.
        /// </summary>
		public void StartIteration() {
            // Each iteration gets a new profiler under the fixed name "LoopTimer", so all
            // iterations add to the same named result.
            prof = new Performance.Profile("LoopTimer", Performance.Profile.State.Active);
		}

        /// <summary>
        /// End capturing an iteration. This essentially finishes the profiling step
        /// for a one step execution cycle (since various events, like GCs could
        /// throw off the timing of what otherwise is a pretty regular execution cycle for our
        /// scenarios).
        /// </summary>
		public void EndIteration() {
            // Requires StartIteration to have run first; otherwise prof is null, or an earlier
            // profiler is added twice.
            prof.Suspend();
            results.Add(prof);
			// Result is refreshed after every add, so the totals below stay zero until the first
			// iteration ends.
			result = results["LoopTimer"];
		}

        /// <summary>
        /// Starts a timed iteration; disposing the returned object ends it.
        /// </summary>
		public IterationTimer Iteration() {
			return new IterationTimer(this);
		}

        /// <summary>
        /// The time all LoopTimer calls have been used (as wrapped around any code being
        /// measured to occur repeatedly).
        /// </summary>
		public TimeSpan TotalTime {
			get {
				return (result != null) ? result.TotalResult : TimeSpan.Zero;
			}
		}

        /// <summary>
        /// Get the expected TotalTime after one more iteration of the code being timed
        /// </summary>
		public TimeSpan TotalTimeNextIteration {
			get {
				// A projection: current total plus the average of one iteration. With 3 iterations
				// totalling 300 ms, this gives 400 ms.
				return (result != null) ? result.TotalResult + result.AverageResult : TimeSpan.Zero;
			}
		}

        /// <summary>
        /// Retrieves the number of LoopTimer iterations were encountered. In effect, counts execution of code
        /// encapsulated in the LoopTimer method.
        /// </summary>
		public int Iterations {
			get {
				// Narrows the profiler's count to int.
				return (result != null) ? (int) result.Count : 0;
			}
		}
	}
}
