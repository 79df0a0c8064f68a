/*
 * Checks a set of Core library helpers against real time, the real disk and real loopback sockets:
 * a waitable queue, disk free-space figures, a task pool, a TCP listener's shutdown, stream reads
 * under a timeout and a socket round trip. Most assertions rest on wall-clock sleeps and timeouts,
 * so each test allows a margin around the times it expects.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.DeviceIndependent;
using Galsabex.Payments.Core.Net.TCP;
using Xunit;

namespace Galsabex.Payments.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SafeQueueCEWaitsForItemsThroughKernel32Events()
        {
            using (SafeQueueCE queue = new SafeQueueCE())
            {
                // An empty queue makes the timed Dequeue wait and then give null. The check
                // accepts 150 ms, 50 below the 200 requested, so a wakeup a little early still
                // passes.
                DateTime start = DateTime.Now;
                Assert.Null(queue.Dequeue(TimeSpan.FromMilliseconds(200)));
                Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(150));

                queue.Enqueue("a");
                queue.Enqueue("b");
                // A zero timeout takes what is queued without waiting, and items come back in the
                // order they were enqueued.
                Assert.Equal("a", queue.Dequeue(TimeSpan.Zero));
                Assert.Equal("b", queue.Dequeue(TimeSpan.Zero));
                Assert.Null(queue.Dequeue(TimeSpan.FromMilliseconds(50)));

                // The item arrives about 200 ms after Dequeue has started waiting, so Dequeue must
                // be woken by the Enqueue. The 10-second limit only bounds a hang.
                new Thread(() => { Thread.Sleep(200); queue.Enqueue("late"); }).Start();
                Assert.Equal("late", queue.Dequeue(TimeSpan.FromSeconds(10)));

                queue.Enqueue("c");
                // Clear drops "c", so the next timed Dequeue finds nothing and gives null.
                queue.Clear();
                Assert.Null(queue.Dequeue(TimeSpan.FromMilliseconds(50)));
            }
        }

        [Fact]
        public void DiskFreeSpaceAgreesWithDriveInfoAndFailsForAMissingDirectory()
        {
            string directory = Path.GetTempPath();
            ulong free, total, totalFree;
            Assert.True(WindowsOSTools.GetDiskFreeSpaceDetails(directory, out free, out total, out totalFree));
            // free is compared with the drive's available space and totalFree with its total free
            // space below. The chain total >= totalFree >= free > 0 must hold for the temp
            // directory.
            Assert.True(total >= totalFree && totalFree >= free && free > 0);

            DriveInfo drive = new DriveInfo(directory);
            // The margin is 64 × 1024 × 1024 = 67,108,864 bytes. Free space can change between the
            // two reads while other processes write to the disk, so only the total size must match
            // exactly.
            const long margin = 64L * 1024 * 1024;
            Assert.Equal(drive.TotalSize, (long)total);
            Assert.InRange((long)free, drive.AvailableFreeSpace - margin, drive.AvailableFreeSpace + margin);
            Assert.InRange((long)totalFree, drive.TotalFreeSpace - margin, drive.TotalFreeSpace + margin);

            // A new GUID in "N" form, 32 hex digits without dashes, names a directory that does
            // not exist under the temp path.
            string missing = Path.Combine(directory, Guid.NewGuid().ToString("N"));
            Assert.False(WindowsOSTools.GetDiskFreeSpaceDetails(missing, out free, out total, out totalFree));
            // The error code is read straight after the failed call, so that no other API call can
            // overwrite it first.
            Assert.Equal(3, new Win32API().GetLastError()); // ERROR_PATH_NOT_FOUND
        }

        [Fact]
        public void TaskPoolCERunsTasksAndSurvivesOneThatThrows()
        {
            TaskPoolCE pool = new TaskPoolCE(2);
            try
            {
                CountdownEvent done = new CountdownEvent(3);
                // Each task signals before anything else. The countdown from 3 reaches zero only
                // if the pool goes on running the other two tasks after the first one throws.
                pool.ScheduleTask(delegate { done.Signal(); throw new InvalidOperationException("task failure"); });
                pool.ScheduleTask(delegate { done.Signal(); });
                pool.ScheduleTask(delegate { done.Signal(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                // The finally disposes the pool even when the wait fails or times out.
                pool.Dispose();
            }
        }

        [Fact]
        public void ListenerDisposedAfterAnAcceptErrorStaysClosed()
        {
            TcpSocketListener listener = new TcpSocketListener();
            // Port 0 takes a free port, and the port actually chosen is read back from Address.
            listener.StartListening(delegate(TcpSocket socket) { socket.Dispose(); }, IPAddress.Loopback, 0);
            int port = listener.Address.Port;
            // The accept fails, which queues a restart three seconds on; the listener is
            // disposed before then.
            Galsabex.Payments.Core.Testing.Exceptions.EndAccept.Enable(1);
            new System.Net.Sockets.TcpClient("127.0.0.1", port).Close();
            // The 500 ms give the injected accept failure time to happen and queue its restart
            // before the listener is disposed.
            Thread.Sleep(500);
            listener.Dispose();
            // Seven seconds is well past the three-second restart. A restart that ignored the
            // disposal would have reopened the port by now, and then the connect below would
            // succeed instead of throwing.
            Thread.Sleep(TimeSpan.FromSeconds(7));
            Assert.Throws<System.Net.Sockets.SocketException>(() => new System.Net.Sockets.TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void StreamReadKeepsItsWholeTimeoutAndReturnsWhatArrived()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            using (System.Net.Sockets.TcpClient peer = listener.AcceptTcpClient())
            using (Galsabex.Payments.Core.Streams.StreamStack stream = new Galsabex.Payments.Core.Streams.StreamStack(client.GetStream()))
            {
                // Once its one connection is accepted the plain listener is no longer needed.
                listener.Stop();
                // Bytes come at 0.5, 1.0 and 1.75 seconds into a 2-second read of four.
                System.Threading.Tasks.Task.Run(delegate
                {
                    foreach (int wait in new[] { 500, 500, 750 })
                    {
                        Thread.Sleep(wait);
                        peer.GetStream().Write(new byte[] { 9 }, 0, 1);
                    }
                });
                ByteArray buffer = new ByteArray(4, (byte)0);
                // The three bytes come before the 2-second limit but the fourth never does. The
                // read must therefore keep waiting after each arrival for the rest of its timeout,
                // and then return the count 3 instead of failing.
                Assert.Equal(3, stream.Read(buffer, 0, 4, 4, TimeSpan.FromSeconds(2)));
            }
        }

        [Fact]
        public void TcpSocketRoundTripThroughListener()
        {
            using (TcpSocketListener listener = new TcpSocketListener())
            {
                listener.StartListening(delegate(TcpSocket server)
                {
                    // Echo the four bytes, then one more, back, each one plus one.
                    foreach (int count in new[] { 4, 1 })
                    {
                        ByteArray request = server.Read(count, TimeSpan.FromSeconds(10));
                        ByteArray reply = new ByteArray();
                        for (int i = 0; i < request.Count; i++)
                            reply.Append((byte)(request[i] + 1));
                        server.Write(reply);
                    }
                }, IPAddress.Loopback, 0);

                using (TcpSocket client = new TcpSocket())
                {
                    client.Connect(new IPEndPoint(IPAddress.Loopback, listener.Address.Port));
                    client.Write(new ByteArray(new byte[] { 1, 2, 3, 4 }));
                    Assert.Equal(new ByteArray(new byte[] { 2, 3, 4, 5 }), client.Read(4, TimeSpan.FromSeconds(10)));

                    // A read that the waiting bytes complete at once still reports completion.
                    client.Write(new ByteArray(new byte[] { 7 }));
                    // The 300 ms let byte 7 reach the client before BeginRead, so the read is
                    // complete at once. WaitForCompletion runs on a task so that a hang fails the
                    // 5-second wait instead of blocking the test.
                    Thread.Sleep(300);
                    IStreamReadOperation read = client.BeginRead(1);
                    System.Threading.Tasks.Task<bool> waited = System.Threading.Tasks.Task.Run(() => read.WaitForCompletion(TimeSpan.FromSeconds(1)));
                    Assert.True(waited.Wait(TimeSpan.FromSeconds(5)), "WaitForCompletion hung");
                    Assert.True(waited.Result);
                    // The server's second read takes the single byte 7 and returns 7 + 1 = 8.
                    Assert.Equal(new ByteArray(new byte[] { 8 }), read.End());
                }
            }
        }
    }
}
