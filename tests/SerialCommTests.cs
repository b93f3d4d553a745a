/*
 * Tests SerialComm through a socat pseudo-terminal pair. The constructor starts socat, connects
 * SerialComm to one end and opens the other as the marker. Dispose tears both down, so each test
 * gets a fresh pair, and the assembly attribute runs tests one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UWBLaserMarkingKr.Tests
{
    /// <summary>
    /// SerialComm sits on one end of a socat pseudo-terminal pair; the test plays the laser
    /// marker on the other end.
    /// </summary>
    public class SerialCommTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private readonly SerialComm serialComm = new SerialComm();
        private readonly SerialPort marker;

        public SerialCommTests()
        {
            Directory.CreateDirectory(dir);
            string station = Path.Combine(dir, "station"), device = Path.Combine(dir, "marker");
            socat = Process.Start("socat", $"pty,raw,echo=0,link={station} pty,raw,echo=0,link={device}");
            // Polls up to 100 times at 50 ms, about five seconds, for socat to create both links;
            // on timeout the Connect assertion below fails.
            for (int i = 0; i < 100 && !(File.Exists(station) && File.Exists(device)); i++)
                Thread.Sleep(50);

            Assert.True(serialComm.Connect(station, 115200));
            // The two-second read timeout makes a missing reply fail the test rather than hang it.
            marker = new SerialPort(device, 115200) { ReadTimeout = 2000 };
            marker.Open();
        }

        public void Dispose()
        {
            serialComm.Close();
            marker.Close();
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FramesCommandAndUnframesReply()
        {
            serialComm.SendToLaserMarking("GT:STAT");
            var sent = new StringBuilder();
            int b;
            // Reads byte by byte until the end byte 0x03, so the captured text holds exactly one
            // framed command.
            do
            {
                b = marker.ReadByte();
                sent.Append((char)b);
            } while (b != 0x03);
            Assert.Equal("\u0002GT:STAT\u0003", sent.ToString());

            marker.Write("\u0002STAT:OK\u0003");
            Assert.Equal("STAT:OK", serialComm.ReceiveToLaserMarking());
        }

        [Fact]
        public void SilentMarkerGivesEmptyReply()
        {
            // With nothing written by the marker, a receive is expected to return an empty string.
            Assert.Equal("", serialComm.ReceiveToLaserMarking());
        }

        [Fact]
        public void ConnectToMissingPortFails()
        {
            // Uses a fresh SerialComm on a path socat never created.
            Assert.False(new SerialComm().Connect(Path.Combine(dir, "none"), 115200));
        }
    }
}
