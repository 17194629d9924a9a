using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace LansaNo.Xamarin.Essentials.Logging
{
    /// <summary>
    /// Keeps one log file per day under FileSystem.AppDataDirectory; days older than
    /// DeleteLogAfterXDays are dropped whenever a record is written.
    /// </summary>
    public static class AWLogger
    {
        private const string DayFormat = "yyyy-MM-dd";
        private static readonly object Gate = new object();

        public static int DeleteLogAfterXDays { get; set; } = 7;

        public static void Error(Exception ex)
        {
            Write(new AWLogRecord { LogTime = DateTime.Now, LogLevel = AWLogLevel.ERROR, Message = ex.ToString() });
        }

        /// <summary>
        /// Appends the record to the log of its own day.
        /// </summary>
        public static void Write(AWLogRecord record)
        {
            // Backslashes are doubled and line breaks escaped so each record stays on one line.
            string message = (record.Message ?? "").Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
            string line = $"{record.LogTime.ToString("o", CultureInfo.InvariantCulture)}|{record.LogLevel}|{message}{Environment.NewLine}";

            lock (Gate)
            {
                File.AppendAllText(LogFile(record.LogTime), line);
                DropOldDays();
            }
        }

        /// <summary>
        /// Returns the records of that day, oldest first.
        /// </summary>
        public static IEnumerable<AWLogRecord> GetLog(DateTime day)
        {
            string[] lines;
            lock (Gate)
            {
                string file = LogFile(day);
                lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            }

            return lines.Where(l => l.Length > 0).Select(l =>
            {
                string[] parts = l.Split(new[] { '|' }, 3);
                return new AWLogRecord
                {
                    LogTime = DateTime.Parse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    LogLevel = (AWLogLevel)Enum.Parse(typeof(AWLogLevel), parts[1]),
                    Message = Regex.Unescape(parts[2])
                };
            }).OrderBy(r => r.LogTime).ToList();
        }

        public static void DeleteLog(DateTime day)
        {
            lock (Gate)
                File.Delete(LogFile(day));
        }

        /// <summary>
        /// Writes the records as readable text to a new file and returns its path.
        /// </summary>
        public static string ConvertToLog(IEnumerable<AWLogRecord> records)
        {
            var text = new StringBuilder();
            foreach (AWLogRecord record in records)
                text.AppendLine($"{record.LogTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)} [{record.LogLevel}] {record.Message}");

            string path = Path.Combine(FileSystem.CacheDirectory, $"Log_{DateTime.Now.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture)}.txt");
            File.WriteAllText(path, text.ToString());
            return path;
        }

        private static string Folder => Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "AWLog")).FullName;

        private static string LogFile(DateTime day) => Path.Combine(Folder, day.ToString(DayFormat, CultureInfo.InvariantCulture) + ".log");

        private static void DropOldDays()
        {
            DateTime first = DateTime.Today.AddDays(-DeleteLogAfterXDays);
            foreach (string file in Directory.GetFiles(Folder, "*.log"))
            {
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) && day < first)
                    File.Delete(file);
            }
        }
    }
}
