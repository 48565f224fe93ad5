/*
 * Checks that PeriodicAction keeps running after its action throws and stops once its cancellation
 * source is cancelled. Also checks that ValueMutexFactory makes only callers asking for the same
 * value wait on each other.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fax.Threading;
using Fax.Threading.Synchronization;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Fax.Threading: PeriodicAction's loop and ValueMutexFactory's per-value locks.
    /// </summary>
    public class ThreadingTests
    {
        [Fact]
        public void PeriodicActionSurvivesAFailureAndStopsWithItsSource()
        {
            int runs = 0;
            var source = new CancellationTokenSource();
            // The action always throws after counting, so a second counted run shows the loop
            // survived the first failure.
            using (var action = new PeriodicAction(token => { Interlocked.Increment(ref runs); throw new InvalidOperationException(); }, source) { IsEnabled = true })
            {
                for (int i = 1; i <= 2; i++)
                {
                    action.PerformAsap();
                    // Polls for up to five seconds until run i has been counted, before triggering
                    // the next run.
                    for (var end = DateTime.Now.AddSeconds(5); runs < i && DateTime.Now < end; Thread.Sleep(10)) { }
                }
                Assert.Equal(2, runs);

                source.Cancel();
                // Allows time for a stray run; any run after the cancel would show up as a third
                // count.
                Thread.Sleep(200);
                Assert.Equal(2, runs);
            }
        }

        [Fact]
        public void WaitingForOneValueDoesNotBlockOthers()
        {
            var factory = new ValueMutexFactory();
            var held = factory.GetValueMutex("a");
            var waiter = Task.Run(() => factory.GetValueMutex("a").Release());
            // Gives the waiter time to block on the mutex for a, which is still held.
            Thread.Sleep(100);
            // A different value is granted at once even while a is held.
            Assert.True(Task.Run(() => factory.GetValueMutex("b").Release()).Wait(5000));
            Assert.False(waiter.IsCompleted);
            held.Release();
            Assert.True(waiter.Wait(5000));
        }
    }
}
