/*
 * Deserializes two XML station files found in the test output's Config folder and checks a few of
 * their shipped values.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace UWBLaserMarkingKr.Tests
{
    /// <summary>
    /// Reads the shipped station files the way MainWindow.ReadConfig and ReadDataMatrixInfo do.
    /// </summary>
    public class ConfigFileTests
    {
        private static T Read<T>(string name)
        {
            // The path is built from the assembly directory, so the working directory does not
            // matter; a missing file throws and fails the test.
            using (StreamReader reader = new StreamReader(Path.Combine(AppContext.BaseDirectory, "Config", name)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        [Fact]
        public void ShippedConfigReads()
        {
            Config config = Read<Config>("Config.xml");
            Assert.Equal("COM1", config.COMMPORT);
            Assert.Equal(115200, config.Baudrate);
            // The DAQ input and output ports must differ.
            Assert.NotEqual(config.DaqInputPort, config.DaqOutputPort);

            DataMatrixInfo info = Read<DataMatrixInfo>("DataMatrixInfo.xml");
            Assert.Equal("0000", info._4M);
        }
    }
}
