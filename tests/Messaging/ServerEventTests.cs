/*
 * Exercises the server's event queue functions against in-memory queues and against a setup where
 * MSMQ is missing. The first test posts, takes, requeues and deletes an event. It then posts a
 * timed event that cannot be taken before its dequeue time. Both classes share the Messaging
 * collection, so tests that register global services don't run in parallel.
 */
using System;
using Fax.Applications;
using Fax.Messaging.Queueing;
using WelleTec.Server;
using Xunit;

namespace Fax.Suite.Tests.Messaging
{
    [Collection("Messaging")]
    public class ServerEventTests
    {
        private static FaxServerEvent Event(string id)
        {
            // Every event carries the same parameters; only the id differs.
            return new FaxServerEvent { EventId = id, Type = EventRecType.CheckQueue, Parms = new[] { 1, 2 } };
        }

        [Fact]
        public void ServerEventsGoThroughMemoryQueue()
        {
            // The server's own queueing, with the memory queues in place of MSMQ.
            ServerServices.RegisterQueueing(".");
            ApplicationServices.Register<IMessageQueueCache>(new MessageQueueCache(new MemoryMessageQueueFactory()));
            var hold = TimeSpan.FromMinutes(1);

            Assert.True(FaxServerEvents.PostEvent(Event("ev1"), 1));
            // Taking an event hides it for the hold time of one minute; this take waits at most
            // one second.
            var taken = FaxServerEvents.GetNextEvent(hold, TimeSpan.FromSeconds(1));
            Assert.Equal("ev1", taken.EventId);
            Assert.Equal(new[] { 1, 2 }, taken.Parms);
            // With a zero wait the queue looks empty, because the only event is still hidden by
            // its hold.
            Assert.Null(FaxServerEvents.GetNextEvent(hold, TimeSpan.Zero));

            // Requeueing makes the held event available again without waiting for the hold to run
            // out.
            Assert.True(FaxServerEvents.RequeueEvent("ev1"));
            Assert.Equal("ev1", FaxServerEvents.GetNextEvent(hold, TimeSpan.FromSeconds(1)).EventId);
            Assert.True(FaxServerEvents.DeleteEvent("ev1"));
            // A second delete of the same id reports false.
            Assert.False(FaxServerEvents.DeleteEvent("ev1"));

            var timed = Event("ev2");
            // The dequeue time is 300 ms ahead, so an immediate take finds nothing and a
            // ten-second wait gets the event.
            timed.DequeueTime = DateTime.UtcNow.AddMilliseconds(300);
            Assert.True(FaxServerEvents.PostTimedEvent(timed, 1));
            Assert.Null(FaxServerEvents.GetNextEvent(hold, TimeSpan.Zero));
            Assert.Equal("ev2", FaxServerEvents.GetNextEvent(hold, TimeSpan.FromSeconds(10)).EventId);
            Assert.True(FaxServerEvents.DeleteEvent("ev2"));
        }

        [Fact]
        public void ServerEventsReportMissingMsmq()
        {
            // MSMQ can't be had here: posting reports the failure instead of throwing.
            ServerServices.RegisterQueueing(".");
            Assert.False(FaxServerEvents.PostEvent(Event("ev3"), 1));
            // The post failed, so there is nothing to read back.
            Assert.Null(FaxServerEvents.GetEvent("ev3"));
        }
    }
}
