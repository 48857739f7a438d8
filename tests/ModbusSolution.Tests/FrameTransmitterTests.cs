/*
 * Sends single frames through FrameTransmitterModbus via DeviceFixture.Transmit, each on a fresh
 * port. The tests check the returned data and the log lines, that written values read back, and
 * how an unknown function, a missing port, an absent unit and a device exception reply are
 * reported.
 */
namespace ModbusSolution.Tests
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using ModbusSolution.HardwareAccess.Modbus;
    using Xunit;

    [Collection("device")]
    public class FrameTransmitterTests
    {
        private readonly DeviceFixture device;

        public FrameTransmitterTests(DeviceFixture device)
        {
            this.device = device;
        }

        /// <summary>
        /// Address and count go high byte first: 4190 becomes 10 5E.
        /// </summary>
        private static ModbusFrame Frame(byte command, ushort address, ushort count, byte slave = 1)
        {
            return new ModbusFrame
            {
                SlaveAddress = slave,
                CommandNumber = command,
                RegisterStartAddress = new[] { (byte)(address >> 8), (byte)address },
                CountOfRegisters = new[] { (byte)(count >> 8), (byte)count }
            };
        }

        private ModbusFrame Read(byte command, ushort address, ushort count)
        {
            return this.device.Transmit(Frame(command, address, count));
        }

        [Fact]
        public void HoldingReadReturnsRegistersAndLogsInHex()
        {
            var logger = new ListLogger();
            var reply = this.device.Transmit(Frame(0x03, 10, 3), logger);

            Assert.Equal(new byte[] { 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C }, reply.Data.Take(reply.ByteCount));
            // The request line shows the whole frame with its CRC; for a read, the reply line
            // shows only the data bytes.
            Assert.Equal(new[] { "Запрос на чтение: 01 03 00 0A 00 03 25 C9", "Ответ: 00 0A 00 0B 00 0C" }, logger);
        }

        [Fact]
        public void InputReadReturnsInputRegisters()
        {
            var reply = this.Read(0x04, 5, 2);

            // The tests expect input register r to read 0x4000 + r, so registers 5 and 6 give 40
            // 05 and 40 06.
            Assert.Equal(new byte[] { 0x40, 0x05, 0x40, 0x06 }, reply.Data.Take(reply.ByteCount));
        }

        [Fact]
        public void WritesAreReadBack()
        {
            var logger = new ListLogger();
            var write = Frame(0x10, 200, 2);
            write.FillFrameData(new byte[] { 0x12, 0x34, 0x56, 0x78 });
            var single = Frame(0x06, 300, 1);
            single.FillFrameData(new byte[] { 0x01, 0xF4 });

            this.device.Transmit(write, logger);
            this.device.Transmit(single);

            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, this.Read(0x03, 200, 2).Data.Take(4));
            Assert.Equal(new byte[] { 0x01, 0xF4 }, this.Read(0x03, 300, 1).Data.Take(2));
            // logger[0] is the request; for a write, the reply line shows the frame from its slave
            // address on, with 200 written as 00 C8.
            Assert.StartsWith("Ответ: 01 10 00 C8 00 02", logger[1]);
        }

        [Fact]
        public void OtherFunctionCodeIsRefused()
        {
            // Function 0x08 is refused with an ArgumentException, not a HardwareException.
            Assert.Throws<ArgumentException>(() => this.Read(0x08, 0, 1));
        }

        [Fact]
        public void MissingPortIsNamed()
        {
            using (var serialPort = new SerialPort("/nonexistent/port", 9600))
            {
                var exception = Assert.Throws<HardwareException>(() => new FrameTransmitterModbus(serialPort, new ListLogger(), false).WriteRead(Frame(0x03, 0, 1)));

                Assert.Contains("Failed to open COM port /nonexistent/port", exception.Message);
            }
        }

        [Fact]
        public void AbsentUnitGivesNoReplyUnlessSearching()
        {
            var exception = Assert.Throws<HardwareException>(() => this.device.Transmit(Frame(0x03, 0, 1, 7)));
            // Unit 7 is absent: without search mode the transmitter throws, while with
            // isDeviceSearcher true it returns a frame with ByteCount 0.
            var searched = this.device.Transmit(Frame(0x03, 0, 1, 7), null, true);

            Assert.Equal("Doesn't reply", exception.Message);
            Assert.Equal(0, searched.ByteCount);
        }

        [Fact]
        public void AddressPastRegistersIsTaggedDeviceError()
        {
            // Twenty registers from 4190 run past the end of the registers, so the device answers
            // exception code 2. It comes back as a HardwareException tagged with Data[true].
            var exception = Assert.Throws<HardwareException>(() => this.Read(0x03, 4190, 20));

            Assert.Equal("Device error (error code = 2)", exception.Message);
            Assert.Equal(true, exception.Data[true]);
        }
    }
}
