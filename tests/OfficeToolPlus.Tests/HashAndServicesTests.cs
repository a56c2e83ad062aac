/*
 * Checks file hashing, the tab-separated logger and the repeating task scheduler through their
 * public calls, each test on a fresh instance.
 */
using System;
using System.IO;
using System.Threading;
using OfficeToolPlus.Libraries.Hash;
using OfficeToolPlus.Services;
using Xunit;

namespace OfficeToolPlus.Tests
{
    public class HashAndServicesTests
    {
        [Theory]
        [InlineData(HashKind.SHA256, "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
        [InlineData(HashKind.SHA384, "cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7")]
        [InlineData(HashKind.SHA512, "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f")]
        public void HashChecker_MatchesKnownDigest_AlsoInUppercase(HashKind kind, string digest)
        {
            // The file holds the bytes of "abc", so each row pairs a hash kind with the lowercase
            // hex digest expected for that content.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            var checker = new HashChecker(path, kind);
            Assert.Equal(digest, checker.GetHashValue());
            // CheckVaule must ignore letter case, yet reject a digest with its first character
            // dropped.
            Assert.True(checker.CheckVaule(digest.ToUpperInvariant()));
            Assert.False(checker.CheckVaule(digest.Substring(1)));
        }

        [Fact]
        public void Logger_WritesHeaderThenTabSeparatedLines()
        {
            var logger = new Logger();
            logger.LogMessage(Libraries.StringLogger.Logger.LogLevel.Warning, "Unit", "checked");
            var lines = logger.GetLogs().Split('\n');
            Assert.Equal("Time\tLevel\tAction\tMessage", lines[0]);
            // EndsWith is used because each entry starts with a time value that varies between
            // runs.
            Assert.Contains(lines, l => l.EndsWith("\tWarning\tUnit\tchecked"));
        }

        [Fact]
        public void TaskScheduleService_RunsUntilDestroyed()
        {
            var service = new TaskScheduleService();
            var count = 0;
            using var ran = new ManualResetEventSlim();
            // Interlocked guards the count because the callback may run on another thread.
            service.ScheduleTask(20, () => { Interlocked.Increment(ref count); ran.Set(); });
            Assert.True(ran.Wait(TimeSpan.FromSeconds(5)));
            service.DestroyAllTask();
            // The pause lets a run already underway finish before sampling, and the count must
            // then stay fixed.
            Thread.Sleep(100);
            var after = Volatile.Read(ref count);
            Thread.Sleep(200);
            Assert.Equal(after, Volatile.Read(ref count));
        }
    }
}
