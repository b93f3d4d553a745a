// Plain stand-in for National Instruments' NI-DAQmx .NET assembly, a device driver that no
// package registry serves. It holds only the members MainWindow calls. Digital lines are kept in
// memory by physical channel name: a written line reads back, and a line never written reads
// high. On a station the project references NI's own NationalInstruments.DAQmx.dll instead.
using System;
using System.Collections.Generic;

namespace NationalInstruments.DAQmx
{
    public enum ChannelLineGrouping
    {
        OneChannelForAllLines
    }

    public class DaqStream
    {
        internal static readonly Dictionary<string, bool> Lines = new Dictionary<string, bool>();
        internal string PhysicalChannel;
    }

    public class ChannelCollection
    {
        private readonly DaqStream stream;

        internal ChannelCollection(DaqStream stream)
        {
            this.stream = stream;
        }

        public void CreateChannel(string physicalChannel, string nameToAssign, ChannelLineGrouping lineGrouping)
        {
            stream.PhysicalChannel = physicalChannel;
        }
    }

    public class Task : IDisposable
    {
        public Task()
        {
            Stream = new DaqStream();
            DOChannels = new ChannelCollection(Stream);
            DIChannels = new ChannelCollection(Stream);
        }

        public DaqStream Stream { get; }
        public ChannelCollection DOChannels { get; }
        public ChannelCollection DIChannels { get; }

        public void Dispose()
        {
        }
    }

    public class DigitalSingleChannelWriter
    {
        private readonly DaqStream stream;

        public DigitalSingleChannelWriter(DaqStream stream)
        {
            this.stream = stream;
        }

        public void WriteSingleSampleSingleLine(bool autoStart, bool value)
        {
            lock (DaqStream.Lines)
            {
                DaqStream.Lines[stream.PhysicalChannel] = value;
            }
        }
    }

    public class DigitalSingleChannelReader
    {
        private readonly DaqStream stream;

        public DigitalSingleChannelReader(DaqStream stream)
        {
            this.stream = stream;
        }

        public bool[] ReadSingleSampleMultiLine()
        {
            lock (DaqStream.Lines)
            {
                bool value;
                return new bool[] { DaqStream.Lines.TryGetValue(stream.PhysicalChannel, out value) ? value : true };
            }
        }
    }
}
