/*
 * Runs USBEngine as a loopback: the source file goes out on endpoint 0x01 and comes back on 0x81
 * into the sink file. The tests check the copied bytes, progress reports, repeated Run, a missing
 * source and Dispose. Each test polls with WaitUntil and relies on the assertions after it to fail
 * if the deadline passes. Test parallelization is switched off for the whole assembly, so these
 * tests and the device tests in other classes never run at the same time.
 */
using System;
using System.IO;
using System.Threading;
using Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class EngineTests
    {
        private const byte OutEndpoint = 0x01;
        private const byte InEndpoint = 0x81;

        private static string TempFile()
        {
            // GetRandomFileName only builds a name and creates no file, so the path stays missing
            // until something writes it.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        private static byte[] WriteSource(string path)
        {
            byte[] data = new byte[5000];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(path, data);
            return data;
        }

        private static USBEngine LoopbackEngine(string source, string sink)
        {
            return new USBEngine
            {
                UploadPipe = new SourceSinkPair(OutEndpoint, source),
                DownloadPipe = new SourceSinkPair(InEndpoint, sink),
                LinkParameters = new USBParameters(512),
            };
        }

        private static void WaitUntil(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            // Gives up after 10 s without failing, and leaves the verdict to the caller's
            // assertions.
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(10);
        }

        private static Func<bool> Holds(string sink, int length)
        {
            // File.Exists comes first because FileInfo.Length throws on a file that doesn't exist
            // yet.
            return () => File.Exists(sink) && new FileInfo(sink).Length >= length;
        }

        [Fact]
        public void UploadedFileComesBackThroughDownloadWithProgress()
        {
            string source = TempFile(), sink = TempFile();
            byte[] data = WriteSource(source);
            long reported = 0;
            using (USBEngine engine = LoopbackEngine(source, sink))
            {
                // The count is written and read with Interlocked because reports may arrive while
                // the test thread is reading it.
                engine.factoryEvent += units => Interlocked.Exchange(ref reported, units);
                engine.Run();
                // 5000 bytes in transfers of at most 512: ten or more each way.
                WaitUntil(() => Holds(sink, data.Length)() && Interlocked.Read(ref reported) >= 20);
                engine.Stop();
            }
            Assert.Equal(data, File.ReadAllBytes(sink));
            Assert.True(reported >= 20, "reported " + reported);
        }

        [Fact]
        public void SecondRunWhileRunningStartsNothingAndRunAfterStopStartsAfresh()
        {
            string source = TempFile(), sink = TempFile(), secondSink = TempFile();
            byte[] data = WriteSource(source);
            using (USBEngine engine = LoopbackEngine(source, sink))
            {
                engine.Run();
                // A second Run while running starts nothing, so it does not open the new sink.
                engine.DownloadPipe = new SourceSinkPair(InEndpoint, secondSink);
                engine.Run();
                WaitUntil(Holds(sink, data.Length));
                engine.Stop();
                Assert.Equal(data, File.ReadAllBytes(sink));
                Assert.False(File.Exists(secondSink));

                engine.Run();
                WaitUntil(Holds(secondSink, data.Length));
                engine.Stop();
            }
            Assert.Equal(data, File.ReadAllBytes(secondSink));
        }

        [Fact]
        public void MissingSourceFileIsReportedByRun()
        {
            using (USBEngine engine = LoopbackEngine(TempFile(), TempFile()))
            {
                // No pair can be created for the missing source, so Run throws IOException, and
                // the Stop after it must not throw.
                Assert.Throws<IOException>(() => engine.Run());
                engine.Stop();
            }
        }

        [Fact]
        public void DisposeWhileRunningStopsTheThreadsAndASecondDisposeDoesNothing()
        {
            string source = TempFile(), sink = TempFile();
            byte[] data = WriteSource(source);
            int reports = 0;
            USBEngine engine = LoopbackEngine(source, sink);
            engine.factoryEvent += units => Interlocked.Increment(ref reports);
            engine.Run();
            WaitUntil(Holds(sink, data.Length));
            engine.Dispose();
            int reportsAtDispose = Volatile.Read(ref reports);
            Thread.Sleep(300);
            // No report arrives in the 300 ms after Dispose, which shows the progress loop has
            // ended.
            Assert.Equal(reportsAtDispose, Volatile.Read(ref reports));
            // A second Dispose must not throw.
            engine.Dispose();
        }

        [Fact]
        public void EngineThatNeverRanDisposesCleanly()
        {
            new USBEngine().Dispose();
        }
    }
}
