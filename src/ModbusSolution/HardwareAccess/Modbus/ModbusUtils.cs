/*
 * Holds the protocol constants shared by frames and commands, namely function codes and field
 * sizes in bytes. It also computes the checksum that ModbusFrame appends in ToBytes and verifies
 * in FromBytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using ModbusSolution.CrosscuttingConcerns;

namespace ModbusSolution.HardwareAccess.Modbus
{
    /// <summary>
    /// Статический класс для работы с кадрами ModbusFrame
    /// </summary>
    public static class ModbusUtils
    {
        public const byte ModbusReadCommandNumber = 0x03;
        public const byte ModbusReadInputRegisters = 0x04;
        public const byte ModbusDiagnosticsCommandNumber = 0x08;
        public const byte ModbusWriteCommandNumberM370 = 0x06;
        public const byte ModbusWriteCommandNumber = 0x10;
        public const byte CheckByteSize = 2;
        public const byte ByteCountSize = 1;
        public const byte CommandSize = 1;
        public const byte AddressSize = 1;

        /// <summary>
        /// Вычисляет контрольную сумму фрейма.
        /// </summary>
        /// <param name="frameBytes">Любая последовательность байт.</param>
        /// <returns>Контрольную сумму массива байт frameBytes.</returns>
        public static byte[] CalculateCheckByte(IEnumerable<byte> frameBytes)
        {
            // CRC-16 in the Modbus RTU form: start at 0xFFFF, XOR each byte into the low bits,
            // then shift right eight times, XORing 0xA001 whenever a 1 bit drops out. Example:
            // 0xFFFF ^ 0x01 = 0xFFFE; shifting gives 0x7FFF; the dropped bit is then 1, so 0x3FFF
            // ^ 0xA001 = 0x9FFE.
            ushort CRC = 0xFFFF;
            foreach (byte val in frameBytes)
            {
                CRC = (ushort)(CRC ^ val);
                for (int i = 8; i != 0; i--)
                {
                    if ((CRC & 0x0001) != 0)
                    {
                        CRC >>= 1;
                        CRC ^= 0xA001;
                    }
                    else
                    {
                        CRC >>= 1;
                    }
                }
            }

            // BitConverter follows machine byte order, so on little-endian hosts the low byte
            // comes first.
            return BitConverter.GetBytes(CRC);
        }
    }
}
