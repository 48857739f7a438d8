/*
 * Models one serial register-protocol frame and converts it in both directions. ToBytes lays out
 * slave address, function code, start address and register count; for 0x10 it adds the byte count
 * and payload, then appends a CRC from ModbusUtils.CalculateCheckByte. FromBytes walks a received
 * reply byte by byte and fills SlaveAddress, CommandNumber, ByteCount, Data and CheckByte. It
 * raises a HardwareException for short frames, a wrong byte count, a checksum mismatch or a device
 * exception reply. Data lives in a lazily created 255-byte buffer whose valid length is ByteCount,
 * and FillFrameData keeps the two in step.
 */
using System;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.Linq;
using ModbusSolution.CrosscuttingConcerns;

namespace ModbusSolution.HardwareAccess.Modbus
{
    /// <summary>
    /// Being a struct, a frame is copied on assignment and when passed by value, while its array
    /// fields still point at shared arrays.
    /// </summary>
    public struct ModbusFrame
    {
        private byte commandNumber;

        /// <summary>
        /// Тип запроса.
        /// </summary>
        public byte CommandNumber
        {
            get
            {
                return commandNumber;
            }

            set
            {
                commandNumber = value;
            }
        }

        /// <summary>
        /// Number of valid bytes at the start of Data. ToBytes sends exactly that many for a write,
        /// and FromBytes sets it from the reply's count byte.
        /// </summary>
        public byte ByteCount;

        private byte[] data;
        /// <summary>
        /// Данные кадра.
        /// </summary>
        public IEnumerable<byte> Data
        {
            get
            {
                // The first read allocates a zeroed 255-byte buffer, so Data is never null. The
                // whole buffer is returned, and only its first ByteCount bytes are meaningful.
                return data ?? (data = new byte[255]);
            }
        }

        /// <summary>
        /// Начальный адрес регистра.
        /// </summary>
        public byte[] RegisterStartAddress;

        /// <summary>
        /// Количество запрашиваемых регистров.
        /// </summary>
        public byte[] CountOfRegisters;

        /// <summary>
        /// Адрес прибора.
        /// </summary>
        public byte SlaveAddress;

        /// <summary>
        /// Контрольная сумма кадра.
        /// </summary>
        public byte[] CheckByte;

        /// <summary>
        /// Заполняет поле <see cref="ModbusFrame.Data"/>.
        /// </summary>
        /// <param name="byteArray">Данные, которыми нужно заполнить поле.</param>
        public void FillFrameData(IEnumerable<byte> byteArray)
        {
            __ContractsRuntime.Requires<ArgumentNullException>(byteArray != null, "byteArray", "byteArray != null");

            if (data == null)
            {
                data = new byte[255];
            }

            // The input is copied into the front of the buffer, and bytes past the new count keep
            // their earlier contents.
            Array.Copy(byteArray.ToArray(), data, byteArray.Count());
            ByteCount = (byte)byteArray.Count();
        }

        /// <summary>
        /// Заполняет свои поля данными из массива байтов.
        /// <note type="note">
        /// Данные в массиве, который приходит с устройства, должны идти в определенном
        /// порядке: сперва адрес устройства, команда, и т.д. вплоть до контрольной суммы.
        /// </note>
        /// </summary>
        /// <param name="byteArray">Массив байтов, из которого будут браться данные.</param>
        public void FromBytes(byte[] byteArray)
        {
            // Works on a copy, so indexing and GetRange below never touch the caller's array.
            List<byte> frameBytes = new List<byte>(byteArray);
            int currentIndex = 0;

            fromBytesAssert(frameBytes.Count - currentIndex >= ModbusUtils.AddressSize,
                Localization.strNotEnoughBytesForAddress);
            byte currentByte = frameBytes[currentIndex];
            this.SlaveAddress = currentByte;
            ++currentIndex;

            fromBytesAssert(frameBytes.Count - currentIndex >= ModbusUtils.CommandSize,
                Localization.strNotEnoughBytesForCommandNumber);
            currentByte = frameBytes[currentIndex];
            commandNumber = (byte)((byte)(currentByte << 1) >> 1);
            ++currentIndex;
            // A set top bit in the function byte marks a device exception reply, and the next byte
            // is the error code. analyzeErrorCode always throws, so parsing ends there.
            if (currentByte >> 7 == 1)
            {
                fromBytesAssert(frameBytes.Count > currentIndex, Localization.strNotEnoughBytesForFields);
                analyzeErrorCode(frameBytes[currentIndex]);
            }
            else if (this.CommandNumber == ModbusUtils.ModbusReadCommandNumber || this.CommandNumber == ModbusUtils.ModbusReadInputRegisters)
            {
                fromBytesAssert(frameBytes.Count - currentIndex >= ModbusUtils.ByteCountSize,
                    Localization.strNotEnoughBytesForByteCount);
                this.ByteCount = frameBytes[currentIndex];
                ++currentIndex;
                // Everything after the address, function and count bytes, minus the two CRC bytes,
                // must equal the count byte. Example: a 9-byte reply with count 4 leaves 9 - 3 - 2
                // = 4 data bytes and passes.
                int countOfFrameDataBytes = frameBytes.Count - currentIndex - ModbusUtils.CheckByteSize;

                string errorMessage = string.Format(Localization.strWrongByteCount, countOfFrameDataBytes, this.ByteCount);
                fromBytesAssert(countOfFrameDataBytes == this.ByteCount,
                    errorMessage);

                List<byte> frameData = frameBytes.GetRange(currentIndex, this.ByteCount);
                this.FillFrameData(frameData);
                currentIndex += this.ByteCount;
            }
            else if (this.CommandNumber == ModbusUtils.ModbusWriteCommandNumber || this.CommandNumber == ModbusUtils.ModbusWriteCommandNumberM370)
            {
                // A write reply echoes the starting register and the register count (0x10) or the
                // written value (0x06), two bytes each, and carries no data, so both are skipped. The
                // check below catches a frame too short to hold them.
                currentIndex += 4;
            }

            // For any other function code no payload is consumed, so the CRC is read from the two
            // bytes right after the function byte. Outside the 0x03 and 0x04 path, bytes after the
            // CRC are ignored.
            fromBytesAssert(frameBytes.Count - currentIndex >= ModbusUtils.CheckByteSize,
                Localization.strNotEnoughBytesForCheckByte);
            this.CheckByte = frameBytes.GetRange(currentIndex, ModbusUtils.CheckByteSize).ToArray();

            // The CRC covers every byte before the received CRC, address and function bytes
            // included.
            byte[] calculatedCheckByte = ModbusUtils.CalculateCheckByte(frameBytes.GetRange(0, currentIndex));

            string message = string.Format(Localization.strWrongCheckByte, calculatedCheckByte[0], calculatedCheckByte[1], this.CheckByte[0], this.CheckByte[1]);
            fromBytesAssert(calculatedCheckByte[0] == this.CheckByte[0] &&
                            calculatedCheckByte[1] == this.CheckByte[1], message);
            this.CheckByte = calculatedCheckByte;
        }

        /// <summary>
        /// Преобразует все данные из полей в последовательность байтов, готовую
        /// к отправке на устройство.
        /// </summary>
        /// <returns>Массив байтов, содержащий последовательность байтов для передачи на устр-во.</returns>
        public byte[] ToBytes()
        {
            List<byte> allFrameBytes = new List<byte>();

            // RegisterStartAddress and CountOfRegisters must be set before this call, since
            // AddRange throws on a null array. Each array is copied whole, in the byte order it
            // was stored.
            allFrameBytes.Add(SlaveAddress);
            allFrameBytes.Add(CommandNumber);
            allFrameBytes.AddRange(RegisterStartAddress);
            allFrameBytes.AddRange(CountOfRegisters);

            // Only 0x10 adds a count byte and payload; every other code ends with the register
            // fields and the CRC.
            if (CommandNumber == ModbusUtils.ModbusWriteCommandNumber)
            {
                allFrameBytes.Add(ByteCount);
                allFrameBytes.AddRange(Data.Take(ByteCount));
            }

            // CheckByte is overwritten as a side effect, so afterwards the frame holds the CRC
            // that was sent.
            CheckByte = ModbusUtils.CalculateCheckByte(allFrameBytes);
            allFrameBytes.AddRange(CheckByte);

            return allFrameBytes.ToArray();
        }

        /// <summary>
        /// Проверка на соответствие переданного <see cref="Boolean"/> сигнала.
        /// </summary>
        /// <param name="condition">Проверяемое условие.</param>
        /// <param name="userMessage">Сообщение пользователю.</param>
        /// <exception cref="HardwareException">Переданный сигнал ложный.</exception>
        private static void fromBytesAssert(bool condition, string userMessage)
        {
            if (!condition)
            {
                throw new HardwareException(userMessage);
            }
        }

        /// <summary>
        /// Проверка на соответствие переданного <see cref="Boolean"/> сигнала.
        /// </summary>
        /// <param name="condition">Проверяемое условие.</param>
        /// <exception cref="HardwareException">Переданный сигнал ложный.</exception>
        private static void toBytesAssert(bool condition)
        {
            if (!condition)
            {
                throw new HardwareException();
            }
        }

        /// <summary>
        /// Анализирует полученные от устройств ошибки.
        /// </summary>
        /// <param name="errorCode">Код ошибки.</param>
        private void analyzeErrorCode(byte errorCode)
        {
            string errorMessage;
            // A code absent from ModbusDictionary.ErrorCode raises a generic unknown-error
            // exception, which never gets the tag below.
            if (!ModbusDictionary.ErrorCode.TryGetValue(errorCode, out errorMessage))
            {
                throw new HardwareException(Localization.strUnknownDeviceError);
            }

            // These eight codes get a tag on the exception; every other known code throws the same
            // kind of exception untagged.
            bool isHardwareError = (errorCode == 1)  ||
                                   (errorCode == 2)  ||
                                   (errorCode == 3)  ||
                                   (errorCode == 4)  ||
                                   (errorCode == 15) ||
                                   (errorCode == 16) ||
                                   (errorCode == 18) ||
                                   (errorCode == 19)
                                   ;

            HardwareException exception = new HardwareException(string.Format(errorMessage));
            if (isHardwareError)
            {
                // The tag is a Data entry whose key and value are both boxed true, which a catch
                // block can test for.
                exception.Data.Add(true, true);
            }

            throw exception;
        }
    }
}
