/*
 * Stand-in for the customised NModbus library, which no package registry serves. It holds only the
 * members that FrameTransmitterModbus calls and does real Modbus RTU over the SerialPort it is
 * given: each request goes out with its CRC, and the whole reply is read back and its CRC checked.
 * A device exception reply sets Transport.ExceptionCode and throws SlaveException; any other
 * failure, a port timeout included, throws ModbusNewException around the original exception.
 */
namespace Modbus.Device
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using global::Modbus;

    public class ModbusSerialMaster
    {
        private readonly SerialPort serialPort;

        private ModbusSerialMaster(SerialPort serialPort)
        {
            this.serialPort = serialPort;
            this.Transport = new ModbusSerialTransport(serialPort);
        }

        public ModbusSerialTransport Transport { get; private set; }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(serialPort);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return this.readRegisters(slaveAddress, 0x03, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return this.readRegisters(slaveAddress, 0x04, startAddress, numberOfPoints);
        }

        /// <summary>Writes one register (0x06) and returns the whole reply frame.</summary>
        public byte[] WriteUshortValue(byte slaveAddress, ushort registerAddress, ushort value)
        {
            return this.transfer(slaveAddress, 0x06, registerAddress, value, null);
        }

        /// <summary>Writes data, two bytes a register, from startAddress on (0x10) and returns the whole reply frame.</summary>
        public byte[] WriteMultipleBytes(byte slaveAddress, ushort startAddress, byte[] data)
        {
            return this.transfer(slaveAddress, 0x10, startAddress, (ushort)(data.Length / 2), data);
        }

        private ushort[] readRegisters(byte slaveAddress, byte function, ushort startAddress, ushort numberOfPoints)
        {
            byte[] reply = this.transfer(slaveAddress, function, startAddress, numberOfPoints, null);
            var registers = new ushort[reply[2] / 2];
            for (int i = 0; i < registers.Length; i++)
            {
                registers[i] = (ushort)((reply[3 + (2 * i)] << 8) | reply[4 + (2 * i)]);
            }

            return registers;
        }

        /// <summary>
        /// Sends slave, function, address and value (a count or a register value), with the byte
        /// count and payload when one is given, then reads the reply whose length the function sets.
        /// </summary>
        private byte[] transfer(byte slaveAddress, byte function, ushort address, ushort value, byte[] payload)
        {
            var request = new List<byte> { slaveAddress, function, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
            if (payload != null)
            {
                request.Add((byte)payload.Length);
                request.AddRange(payload);
            }

            request.AddRange(crc(request));
            this.Transport.ExceptionCode = 0;
            try
            {
                this.serialPort.DiscardInBuffer();
                this.serialPort.Write(request.ToArray(), 0, request.Count);

                var reply = new List<byte>(this.read(2));
                if ((reply[1] & 0x80) != 0)
                {
                    reply.AddRange(this.read(3));
                }
                else if (function == 0x03 || function == 0x04)
                {
                    reply.AddRange(this.read(1));
                    reply.AddRange(this.read(reply[2] + 2));
                }
                else
                {
                    reply.AddRange(this.read(6));
                }

                if (!crc(reply.Take(reply.Count - 2)).SequenceEqual(reply.Skip(reply.Count - 2)))
                {
                    throw new IOException("The reply's CRC is wrong.");
                }

                if (reply[0] != slaveAddress || (reply[1] & 0x7F) != function)
                {
                    throw new IOException(string.Format("The reply is from slave {0}, function {1}.", reply[0], reply[1] & 0x7F));
                }

                if ((reply[1] & 0x80) != 0)
                {
                    this.Transport.ExceptionCode = reply[2];
                    throw new SlaveException(string.Format("The slave answered exception code {0}.", reply[2]));
                }

                return reply.ToArray();
            }
            catch (SlaveException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ModbusNewException(ex.Message, ex);
            }
        }

        private byte[] read(int count)
        {
            var buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                offset += this.serialPort.Read(buffer, offset, count - offset);
            }

            return buffer;
        }

        /// <summary>The Modbus RTU CRC-16, low byte first.</summary>
        private static byte[] crc(IEnumerable<byte> bytes)
        {
            ushort value = 0xFFFF;
            foreach (byte b in bytes)
            {
                value ^= b;
                for (int i = 0; i < 8; i++)
                {
                    value = (value & 1) != 0 ? (ushort)((value >> 1) ^ 0xA001) : (ushort)(value >> 1);
                }
            }

            return new[] { (byte)value, (byte)(value >> 8) };
        }
    }

    /// <summary>The port's timeouts in milliseconds and the exception code of the last reply.</summary>
    public class ModbusSerialTransport
    {
        private readonly SerialPort serialPort;

        internal ModbusSerialTransport(SerialPort serialPort)
        {
            this.serialPort = serialPort;
        }

        public int ReadTimeout
        {
            get { return this.serialPort.ReadTimeout; }
            set { this.serialPort.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return this.serialPort.WriteTimeout; }
            set { this.serialPort.WriteTimeout = value; }
        }

        public byte ExceptionCode { get; internal set; }
    }
}
