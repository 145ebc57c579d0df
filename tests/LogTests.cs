/*
 * Exercises CLog: it writes queued messages to a dated file in its folder when destroyed, and both
 * creating it and calling DeleteLog purge stale files.
 */
using System;
using System.IO;
using DorleDex;
using Xunit;

namespace RENROVAN.Tests
{
    public class LogTests
    {
        static string NewFolder()
        {
            // A fresh temp folder per test. It ends in a separator because file names are appended
            // by plain concatenation.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(strPath);
            return strPath;
        }

        [Fact]
        public void Destroy_WritesQueuedMessagesToTodaysFile()
        {
            string strPath = NewFolder();
            CLog log = new CLog(strPath, "Log");
            for (int n = 0; n < 100; n++)
            {
                log.SendLogMsg("msg " + n);
            }
            log.Destroy();

            string[] strLines = File.ReadAllLines(strPath + "Log" + DateTime.Now.ToString("_yyyy_MM_dd") + ".txt");
            Assert.EndsWith("==============Log Start================", strLines[0]);
            // Index 0 holds the start banner and the 100 messages follow it, so msg 99 is at index
            // 100.
            Assert.EndsWith(" -- msg 99", strLines[100]);
        }

        [Fact]
        public void StartAndDailyCleanup_PurgeFilesOver30DaysOldAndFilesWithoutDate()
        {
            string strPath = NewFolder();
            string strOld = strPath + "Log" + DateTime.Today.AddDays(-40).ToString("_yyyy_MM_dd") + ".txt";
            string strRecent = strPath + "Log" + DateTime.Today.AddDays(-3).ToString("_yyyy_MM_dd") + ".txt";
            string strOther = strPath + "notes.txt";
            foreach (string strFile in new[] { strOld, strRecent, strOther })
            {
                File.WriteAllText(strFile, "x");
            }

            // Construction alone purges: the 40-day-old file and the undated one go, and the
            // 3-day-old one stays.
            CLog log = new CLog(strPath, "Log");

            Assert.False(File.Exists(strOld));
            Assert.True(File.Exists(strRecent));
            Assert.False(File.Exists(strOther));

            // DeleteLog repeats the purge on a file written after construction.
            File.WriteAllText(strOther, "x");
            log.DeleteLog();
            log.Destroy();
            Assert.True(File.Exists(strRecent));
            Assert.False(File.Exists(strOther));
        }
    }
}
