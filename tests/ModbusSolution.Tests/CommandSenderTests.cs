/*
 * Sends ModbusCommands through CommandSenderModbus to the device at the shared fixture's port.
 * Each test checks ResponseData and counts the request lines the transmitter logged, which shows
 * how each mode splits a command into frames. One test passes a separate Resource as the lock and
 * probes it from inside the transfers. It shows that the lock is held through a whole series,
 * including a series that fails, and is given back afterwards.
 */
namespace ModbusSolution.Tests
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using System.Threading;
    using Gets.CrosscuttingConcerns;
    using ModbusSolution.HardwareAccess.Modbus;
    using Xunit;

    /// <summary>
    /// Shares the one DeviceFixture with the other device test classes; xUnit runs the tests of one
    /// collection one after another, so the device sees a single client at a time.
    /// </summary>
    [Collection("device")]
    public sealed class CommandSenderTests : IDisposable
    {
        private readonly SerialPort serialPort;
        /// <summary>
        /// xUnit builds a new instance for each test, so this log starts empty and the request
        /// counts cover only that test.
        /// </summary>
        private readonly ListLogger logger = new ListLogger();
        private readonly FrameTransmitterModbus transmitter;

        public CommandSenderTests(DeviceFixture device)
        {
            this.serialPort = new SerialPort(device.Port, 9600);
            this.transmitter = new FrameTransmitterModbus(this.serialPort, this.logger, false);
        }

        public void Dispose()
        {
            this.serialPort.Dispose();
        }

        /// <summary>
        /// The holding registers' bytes from address on, as the stand-in starts them.
        /// </summary>
        private static byte[] Registers(int address, int count)
        {
            // Gives two bytes per register, high byte first, with register r holding r:
            // Registers(20, 2) gives 00 14 00 15.
            return Enumerable.Range(address, count).SelectMany(r => new[] { (byte)(r >> 8), (byte)r }).ToArray();
        }

        /// <summary>
        /// Resource is a re-entrant Monitor, so a try from the holding thread would always succeed;
        /// only a try from a new thread, with no wait, shows whether someone else holds it. Join
        /// makes taken readable afterwards, and a successful try is released at once, so the probe
        /// leaves the lock as it found it.
        /// </summary>
        private static bool TakenByAnotherThread(IResource resource)
        {
            bool taken = false;
            var thread = new Thread(() =>
            {
                taken = resource.Lock(0);
                if (taken)
                {
                    resource.Release();
                }
            });
            thread.Start();
            thread.Join();
            return taken;
        }

        private IModbusCommand Send(byte commandNumber, CommandSendingMode mode, ushort address, byte count)
        {
            var command = new ModbusCommand(commandNumber, mode, address, count, 1);
            // The transmitter serves both as the frame sender and as the sender's lock, as in
            // Program.
            new CommandSenderModbus(this.transmitter, this.transmitter).Send(command);
            return command;
        }

        [Fact]
        public void ReadOneVariableReadsInBlocksOfSix()
        {
            var command = this.Send(0x03, CommandSendingMode.ReadOneVariable, 20, 8);

            Assert.Equal(Registers(20, 8), command.ResponseData);
            // Eight registers in blocks of six take two requests, 6 and then 2.
            Assert.Equal(2, this.logger.Count(line => line.StartsWith("Запрос")));
        }

        [Fact]
        public void WriteVariablesAreReadBack()
        {
            byte[] values = Enumerable.Range(0xA0, 16).Select(b => (byte)b).ToArray();
            new CommandSenderModbus(this.transmitter, this.transmitter).Send(new ModbusCommand(0x10, CommandSendingMode.WriteVariables, 400, 8, 1, values));

            Assert.Equal(values, this.Send(0x03, CommandSendingMode.ReadOneVariable, 400, 8).ResponseData);
        }

        [Fact]
        public void ReadInputRegisterReadsInOneRequest()
        {
            var command = this.Send(0x04, CommandSendingMode.ReadInputRegister, 0, 10);

            Assert.Equal(Registers(0x4000, 10), command.ResponseData);
            Assert.Single(this.logger, line => line.StartsWith("Запрос"));
        }

        [Fact]
        public void ReadAllVariablesReadsItsThreeWindowsInOrder()
        {
            var command = this.Send(0x03, CommandSendingMode.ReadAllVariables, 0, 0);

            // Windows 0-59 by 6 and 60-63 by 4, then 64-74 by 6, whose last request reaches 75.
            Assert.Equal(Registers(0, 76), command.ResponseData);
            // Ten requests for 0-59, one for 60-63 and two for 64-75 make 13.
            Assert.Equal(13, this.logger.Count(line => line.StartsWith("Запрос")));
        }

        [Fact]
        public void SharedLockIsHeldForTheSeriesAndReleasedAfterwards()
        {
            var shared = new Resource();
            var heldDuringTransfers = new ListLogger();
            // LockProbe is the transmitter's logger, so it runs inside each transfer and records
            // the state of shared there.
            var sender = new CommandSenderModbus(new FrameTransmitterModbus(this.serialPort, new LockProbe(shared, heldDuringTransfers), false), shared);

            // Two transfers, then one at 4190 before the request at 4196 fails past the registers.
            sender.Send(new ModbusCommand(0x03, CommandSendingMode.ReadOneVariable, 0, 8, 1));
            Assert.Throws<HardwareException>(() => sender.Send(new ModbusCommand(0x03, CommandSendingMode.ReadOneVariable, 4190, 20, 1)));

            // Three replies are logged: two for the first command and the block at 4190 for the
            // second; the failing block logs no reply line.
            Assert.Equal(Enumerable.Repeat("held", 3), heldDuringTransfers);
            // After the exception, this thread no longer owns the lock and another thread can take
            // it.
            Assert.False(shared.HasOwnership);
            Assert.True(TakenByAnotherThread(shared));
        }

        /// <summary>
        /// Notes, at each logged transfer, whether the sending thread holds the resource and no
        /// other thread can take it.
        /// </summary>
        private class LockProbe : ILogger
        {
            private readonly IResource resource;
            private readonly ListLogger notes;

            public LockProbe(IResource resource, ListLogger notes)
            {
                this.resource = resource;
                this.notes = notes;
            }

            public void Debug(string message)
            {
                if (message.StartsWith("Ответ"))
                {
                    this.notes.Add(this.resource.HasOwnership && !TakenByAnotherThread(this.resource) ? "held" : "free");
                }
            }
        }
    }
}
