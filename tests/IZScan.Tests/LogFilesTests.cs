/*
 * Tests the static HTML logger on fresh temp folders: line format and colours, starting a new log,
 * and removing old logs by the date in their names.
 */
using System;
using System.IO;
using Xunit;

namespace IZScan
{
    public class LogFilesTests
    {
        /// <summary>
        /// The constructor points the static log methods at this folder.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            new LogFiles(folder);
            return folder;
        }

        private static string Today(string folder)
        {
            return Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + "_log.html");
        }

        /// <summary>
        /// Makes an empty log named as if written the given number of days ago.
        /// </summary>
        private static string DaysAgo(string folder, int days)
        {
            string path = Path.Combine(folder, DateTime.Now.AddDays(-days).ToString("yyyyMMdd") + "_log.html");
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void SaveLogFileAppendsTimestampedLines()
        {
            string folder = NewFolder();
            LogFiles.SaveLogFile("scan started", 1);
            // The byte overload writes the first count bytes as dash-separated hex after a hash
            // sign; here 3 of 4 bytes, so 0x10 is left out.
            LogFiles.SaveLogFile(new byte[] { 0x01, 0xA2, 0xFF, 0x10 }, 3, 2);

            string log = File.ReadAllText(Today(folder));
            // Level 1 writes red, level 2 blue; each entry is a timestamped span ending in a
            // closing BR tag, with no newline.
            Assert.Matches(@"^<span style='color:red'>\d{4}-\d\d-\d\d \d\d:\d\d:\d\d scan started</span></BR>"
                + @"<span style='color:blue'>\d{4}-\d\d-\d\d \d\d:\d\d:\d\d # 01-A2-FF</span></BR>$", log);
        }

        [Fact]
        public void SaveLogFileColours()
        {
            string folder = NewFolder();
            LogFiles.SaveLogFile("a", 4);
            LogFiles.SaveLogFile(new byte[] { 0x0B }, 1, 3);

            string log = File.ReadAllText(Today(folder));
            Assert.Matches("color:yellow'>[^<]* a<", log);
            Assert.Matches("color:green'>[^<]*# 0B<", log);
        }

        [Fact]
        public void CreatNewLogFileRenamesTodaysLogAndDeletesOlderThanTenDays()
        {
            string folder = NewFolder();
            LogFiles.SaveLogFile("old run", 0);
            string kept = DaysAgo(folder, 10);
            string deleted = DaysAgo(folder, 11);

            // Today's log moves to a name with a six-character suffix after the date; a log 10
            // days old stays, 11 days old is removed.
            LogFiles.CreatNewLogFile();

            Assert.False(File.Exists(Today(folder)));
            Assert.Single(Directory.GetFiles(folder, DateTime.Now.ToString("yyyyMMdd") + "_??????_log.html"));
            Assert.True(File.Exists(kept));
            Assert.False(File.Exists(deleted));
        }

        [Fact]
        public void DeleteAllLogsDeletesFilesOlderThanDays()
        {
            string folder = NewFolder();
            string kept = DaysAgo(folder, 3);
            string deleted = DaysAgo(folder, 4);
            string settings = Path.Combine(folder, "IZScan.ini");
            File.WriteAllText(settings, "");

            // Only dated log files beyond 3 days go; the ini file is untouched.
            LogFiles.DeleteAllLogs(3);

            Assert.True(File.Exists(kept));
            Assert.True(File.Exists(settings));
            Assert.False(File.Exists(deleted));
        }
    }
}
