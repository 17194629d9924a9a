/*
 * Tests AWLogger's per-day log: records are written with explicit times, read back one calendar
 * day at a time in time order, deleted one day at a time, exported to a text file, and dropped
 * once older than DeleteLogAfterXDays. Each test instance points BRIDELIO_DATA at a fresh
 * temporary folder in its constructor and removes that folder in Dispose, so records never carry
 * over between tests. The collection attribute runs these tests one at a time with the others in
 * that collection, because the environment variable and AWLogger's static setting are shared by
 * the whole process.
 */
using System;
using System.IO;
using System.Linq;
using LansaNo.Xamarin.Essentials.Logging;
using Xunit;

namespace BrideLio.Tests.LansaNo
{
    // The log rules LogPage rests on; each test writes into its own BRIDELIO_DATA folder.
    [Collection(BrideLio.Tests.DataLayer.EstadoGlobal.Nombre)]
    public class AWLoggerTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format adds 32 hex digits without hyphens, so every test instance gets
        /// its own folder.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "bridelio-log-" + Guid.NewGuid().ToString("N"));

        public AWLoggerTests()
        {
            Environment.SetEnvironmentVariable("BRIDELIO_DATA", data);
        }

        public void Dispose()
        {
            // The pruning test changes this static setting, so it is set back to 7 here before any
            // later test runs.
            AWLogger.DeleteLogAfterXDays = 7;
            Directory.Delete(data, true);
        }

        private static void Write(DateTime time, AWLogLevel level, string message) =>
            AWLogger.Write(new AWLogRecord { LogTime = time, LogLevel = level, Message = message });

        [Fact]
        public void DayComesBackInOrderAndDeleteClearsOnlyThatDay()
        {
            DateTime today = DateTime.Today, yesterday = today.AddDays(-1);
            Write(today.AddHours(11), AWLogLevel.INFO, "second");
            // The records are written out of time order, and this message holds a real newline
            // plus a literal backslash-n, so reading it back checks both the sorting and that the
            // text comes back unchanged.
            Write(today.AddHours(9), AWLogLevel.ERROR, "first\nat line 2 \\n");
            Write(yesterday.AddHours(10), AWLogLevel.DEBUG, "other day");

            // Today's read returns only the 09:00 and 11:00 records, in that order, and leaves out
            // yesterday's 10:00 record.
            var log = AWLogger.GetLog(today).ToList();
            Assert.Equal(new[] { "first\nat line 2 \\n", "second" }, log.Select(r => r.Message));
            Assert.Equal(new[] { AWLogLevel.ERROR, AWLogLevel.INFO }, log.Select(r => r.LogLevel));
            Assert.Equal(today.AddHours(9), log[0].LogTime);

            AWLogger.DeleteLog(today);
            Assert.Empty(AWLogger.GetLog(today));
            Assert.Equal("other day", Assert.Single(AWLogger.GetLog(yesterday)).Message);
        }

        [Fact]
        public void ConvertToLogWritesAFileHoldingTheRecords()
        {
            Write(DateTime.Today.AddHours(8), AWLogLevel.WARNING, "disk almost full");
            Write(DateTime.Today.AddHours(9), AWLogLevel.INFO, "login ok");

            string text = File.ReadAllText(AWLogger.ConvertToLog(AWLogger.GetLog(DateTime.Today)));

            Assert.Contains("[WARNING] disk almost full", text);
            Assert.Contains("[INFO] login ok", text);
            Assert.True(text.IndexOf("disk almost full") < text.IndexOf("login ok"));
        }

        [Fact]
        public void DaysPastDeleteLogAfterXDaysAreDropped()
        {
            // With a 30-day limit, the record from ten days ago is kept and can still be read.
            AWLogger.DeleteLogAfterXDays = 30;
            Write(DateTime.Today.AddDays(-10), AWLogLevel.INFO, "ten days ago");
            Write(DateTime.Today.AddDays(-7), AWLogLevel.INFO, "seven days ago");
            Assert.Single(AWLogger.GetLog(DateTime.Today.AddDays(-10)));

            // After the limit drops to 7, the next write through Error removes the ten-day-old day
            // but keeps the day exactly seven days back, as the asserts below show.
            AWLogger.DeleteLogAfterXDays = 7;
            AWLogger.Error(new InvalidOperationException("boom"));

            Assert.Empty(AWLogger.GetLog(DateTime.Today.AddDays(-10)));
            Assert.Single(AWLogger.GetLog(DateTime.Today.AddDays(-7)));
            var error = Assert.Single(AWLogger.GetLog(DateTime.Today));
            Assert.Equal(AWLogLevel.ERROR, error.LogLevel);
            Assert.Contains("boom", error.Message);
        }
    }
}
