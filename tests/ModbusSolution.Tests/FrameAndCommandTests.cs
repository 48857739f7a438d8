/*
 * Checks how ModbusFrame encodes and parses RTU frames, and how ModbusCommand checks its arguments
 * and handles responses, using byte arrays alone and no device.
 */
namespace ModbusSolution.Tests
{
    using System;
    using System.Linq;
    using ModbusSolution.HardwareAccess.Modbus;
    using Xunit;

    public class FrameAndCommandTests
    {
        [Fact]
        public void ToBytesFramesReadRequestWithCrc()
        {
            var frame = new ModbusFrame { SlaveAddress = 1, CommandNumber = 0x03, RegisterStartAddress = new byte[] { 0, 0 }, CountOfRegisters = new byte[] { 0, 0x0A } };

            // Six header bytes come first, then the CRC low byte first, C5 then CD.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, frame.ToBytes());
        }

        [Fact]
        public void ToBytesFramesWriteRequestWithByteCountAndPayload()
        {
            var frame = new ModbusFrame { SlaveAddress = 1, CommandNumber = 0x10, RegisterStartAddress = new byte[] { 0, 1 }, CountOfRegisters = new byte[] { 0, 2 } };
            frame.FillFrameData(new byte[] { 0x00, 0x0A, 0x01, 0x02 });

            // After the header come the byte count, 4 for two registers, then the payload and its
            // CRC.
            Assert.Equal(new byte[] { 0x01, 0x10, 0x00, 0x01, 0x00, 0x02, 0x04, 0x00, 0x0A, 0x01, 0x02, 0x92, 0x30 }, frame.ToBytes());
        }

        /// <summary>
        /// The two replies differ only in the function byte and therefore in their CRC.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x01, 0x03, 0x06, 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C, 0xC8, 0xB3 })]
        [InlineData(new byte[] { 0x01, 0x04, 0x06, 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C, 0x89, 0x55 })]
        public void FromBytesParsesReadReply(byte[] reply)
        {
            var frame = new ModbusFrame();
            frame.FromBytes(reply);

            Assert.Equal(1, frame.SlaveAddress);
            Assert.Equal(6, frame.ByteCount);
            // Only the first ByteCount bytes of Data are compared.
            Assert.Equal(new byte[] { 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C }, frame.Data.Take(6));
        }

        [Fact]
        public void FromBytesAcceptsSingleWriteEcho()
        {
            var frame = new ModbusFrame();
            frame.FromBytes(new byte[] { 0x01, 0x06, 0x00, 0x64, 0x00, 0xA0, 0xC8, 0x6D });

            // A 0x06 reply echoes the address and value with no byte count; its last two bytes are
            // the CRC.
            Assert.Equal(new byte[] { 0xC8, 0x6D }, frame.CheckByte);
        }

        /// <summary>
        /// In order, the cases are empty input, a byte count of 4 before six data bytes, a changed
        /// last CRC byte, and exception replies with codes 2, 6 and 7. Codes 2 and 6 are in
        /// ModbusDictionary and give a device error, but only code 2 adds the key true to Data;
        /// code 7 is unknown.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { }, "too short (need {0} for Address)", false)]
        [InlineData(new byte[] { 0x01, 0x03, 0x04, 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C, 0xC8, 0xB3 }, "incorrect byte count (expected 6 byte, actual 4)", false)]
        [InlineData(new byte[] { 0x01, 0x03, 0x06, 0x00, 0x0A, 0x00, 0x0B, 0x00, 0x0C, 0xC8, 0xB4 }, "incorrect checksum", false)]
        [InlineData(new byte[] { 0x01, 0x83, 0x02, 0xC0, 0xF1 }, "Device error (error code = 2)", true)]
        [InlineData(new byte[] { 0x01, 0x83, 0x06, 0xC1, 0x32 }, "Device error (error code = 6)", false)]
        [InlineData(new byte[] { 0x01, 0x83, 0x07, 0x00, 0xF2 }, "failed to identify", false)]
        public void FromBytesRefusesBadReplies(byte[] reply, string message, bool tagged)
        {
            var exception = Assert.Throws<HardwareException>(() => new ModbusFrame().FromBytes(reply));

            Assert.Contains(message, exception.Message);
            Assert.Equal(tagged, exception.Data.Contains(true));
        }

        [Fact]
        public void CommandConstructorsRefuseWrongArguments()
        {
            // A write function code with a read mode, a read code with a write mode, and a write
            // without data each raise their own exception type.
            var code = Assert.Throws<ArgumentOutOfRangeException>(() => new ModbusCommand(0x10, CommandSendingMode.ReadOneVariable, 0, 1, 1));
            var mode = Assert.Throws<ArgumentException>(() => new ModbusCommand(0x03, CommandSendingMode.WriteVariables, 0, 1, 1));
            var value = Assert.Throws<ArgumentNullException>(() => new ModbusCommand(0x10, CommandSendingMode.WriteVariables, 0, 1, 1, null));

            Assert.Contains("must have {1} command sending mode", code.Message);
            Assert.Contains("is not equal to", mode.Message);
            Assert.Contains("Data is null", value.Message);
        }

        [Fact]
        public void LoadResponseFromBytesAppends()
        {
            var command = new ModbusCommand(0x03, CommandSendingMode.ReadOneVariable, 0, 1, 1);
            command.LoadResponseFromBytes(new byte[] { 1, 2 });
            command.LoadResponseFromBytes(new byte[] { 3 });

            // Each call appends its bytes after the earlier ones.
            Assert.Equal(new byte[] { 1, 2, 3 }, command.ResponseData);
        }
    }
}
