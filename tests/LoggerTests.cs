/*
 * Writes through the shared Logger, narrows its level mask, then reads the current hour's log file
 * to check which lines reached it.
 */
using System;
using System.IO;
using TorvoRix;
using Xunit;

namespace UWBLaserMarkingKr.Tests
{
    public class LoggerTests
    {
        // The same hour-stamped name that Logger builds from the current directory.
        private static string LogText()
        {
            // Any change to the folder or the hour stamp in Logger's naming must be copied here.
            return File.ReadAllText(Environment.CurrentDirectory + "\\Logs\\" + DateTime.Now.ToString("yyyyMMdd-HH") + ".log");
        }

        [Fact]
        public void InfoLandsInHourFileAndMaskKeepsOutLevels()
        {
            // A fresh GUID per run keeps earlier lines in the same hour file from satisfying or
            // breaking the checks.
            string mark = Guid.NewGuid().ToString("N");
            try
            {
                Logger.Instance.Info("shown " + mark);
                Logger.Instance.SetLogLevel((int)(LOG_LEVEL.INFO | LOG_LEVEL.ERROR));
                Logger.Instance.Debug("hidden " + mark);
                Logger.Instance.Warn("hidden " + mark);
                Logger.Instance.Error("error " + mark);
            }
            finally
            {
                // Resetting the mask to 15 in finally keeps the narrowed mask from leaking to
                // later tests if a log call throws.
                Logger.Instance.SetLogLevel(15);
            }

            string text = LogText();
            Assert.Contains("[Info] shown " + mark, text);
            Assert.Contains("[Error] error " + mark, text);
            Assert.DoesNotContain("hidden " + mark, text);
        }
    }
}
