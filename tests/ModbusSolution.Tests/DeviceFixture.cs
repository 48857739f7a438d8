/*
 * Sets up the device once for the device collection. socat links two pseudo-terminals in a new
 * temporary folder, and a Python script answers as unit 1 on one end. The constructor then polls a
 * one-register read until it gets an answer, so no test starts before the device replies. Dispose
 * kills both processes.
 */
namespace ModbusSolution.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;
    using Gets.CrosscuttingConcerns;
    using ModbusSolution.HardwareAccess.Modbus;
    using Xunit;

    /// <summary>
    /// Starts a socat pseudo-terminal pair with the device stand-in (unit 1) on one end; the tests
    /// use the other end, Port.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        private readonly Process socat;
        private readonly Process device;

        public DeviceFixture()
        {
            string folder = Directory.CreateTempSubdirectory("modbus").FullName;
            this.Port = Path.Combine(folder, "A");
            string devicePort = Path.Combine(folder, "B");
            this.socat = Process.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", this.Port, devicePort));
            // Waits up to 50 × 100 ms for socat to create the link, then goes on either way.
            for (int i = 0; i < 50 && !File.Exists(devicePort); i++)
            {
                Thread.Sleep(100);
            }

            string root = AppContext.BaseDirectory;
            // Walks up from the build output until a folder holds stubs/device.py.
            while (!File.Exists(Path.Combine(root, "stubs", "device.py")))
            {
                root = Path.GetDirectoryName(root);
            }

            this.device = Process.Start("/usr/bin/python3", string.Format("{0} {1} 1", Path.Combine(root, "stubs", "device.py"), devicePort));
            // Retries the read every 200 ms; once i reaches 50 the filter no longer matches, and
            // the HardwareException leaves the constructor.
            for (int i = 0; ; i++)
            {
                try
                {
                    this.Transmit(new ModbusFrame { SlaveAddress = 1, CommandNumber = 0x03, RegisterStartAddress = new byte[] { 0, 0 }, CountOfRegisters = new byte[] { 0, 1 } });
                    break;
                }
                catch (HardwareException) when (i < 50)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public string Port { get; private set; }

        /// <summary>
        /// Sends one frame through a FrameTransmitterModbus on a port of its own.
        /// </summary>
        public ModbusFrame Transmit(ModbusFrame frame, ILogger logger = null, bool isDeviceSearcher = false)
        {
            // Each call opens and disposes its own port, so frames share no port state.
            using (var serialPort = new SerialPort(this.Port, 9600))
            {
                return new FrameTransmitterModbus(serialPort, logger ?? new ListLogger(), isDeviceSearcher).WriteRead(frame);
            }
        }

        public void Dispose()
        {
            this.device.Kill();
            this.socat.Kill();
        }
    }

    public class ListLogger : List<string>, ILogger
    {
        public void Debug(string message)
        {
            this.Add(message);
        }
    }

    /// <summary>
    /// Binds the name "device" to DeviceFixture, which xUnit creates once for every class in the
    /// collection.
    /// </summary>
    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<DeviceFixture>
    {
    }
}
