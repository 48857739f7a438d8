/*
 * Holds one request to an instrument and collects the device's reply bytes. The request is the
 * function code, sending mode, starting register, register count and device address, plus the
 * values to write for write requests. Two constructors split the cases. One admits only the read
 * codes 0x03 and 0x04 and refuses WriteVariables. The other admits only the write codes 0x10 and
 * 0x06, requires a write mode and a non-null value array, and is the only one that sets Value.
 * Every instance starts with an empty ResponseData list, which LoadResponseFromBytes then fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace ModbusSolution.HardwareAccess.Modbus
{
    public class ModbusCommand : IModbusCommand
    {
        /// <summary>
        /// Создает экземпляр <see cref="ModbusCommand"/> для отправки
        /// запросов 0x03 и 0x04.
        /// </summary>
        /// <param name="commandNumber">Тип запроса.</param>
        /// <param name="sendingMode">Режим отправки запроса.</param>
        /// <param name="registerStartAddress">Начальный адрес регистра.</param>
        /// <param name="countOfRegisters">Количество запрашиваемых регистров.</param>
        /// <param name="address">Адрес прибора.</param>
        public ModbusCommand(byte commandNumber, CommandSendingMode sendingMode, ushort registerStartAddress, byte countOfRegisters, byte address)
        {
            // A failed check throws an ArgumentOutOfRangeException built by
            // __ContractsRuntime.Requires. That exception's two-string constructor starts with
            // paramName, so the localized message argument ends up as its parameter name.
            __ContractsRuntime.Requires<ArgumentOutOfRangeException>(commandNumber == ModbusUtils.ModbusReadCommandNumber || commandNumber == ModbusUtils.ModbusReadInputRegisters,
                Localization.strInvalidCommandNumberForThisConstructor, "commandNumber == 3 || commandNumber == 4");
            // Only WriteVariables is refused here; any other mode passes this check.
            __ContractsRuntime.Requires<ArgumentException>(sendingMode != CommandSendingMode.WriteVariables,
                Localization.strInvalidCommandSendingMode, "sendingMode != CommandSendingMode.WriteVariables");

            // The list is created once here and its setter is private, so it is never replaced;
            // replies are only appended to it.
            this.ResponseData = new List<byte>();
            this.CommandNumber = commandNumber;
            this.SendingMode = sendingMode;
            this.RegisterStartAddress = registerStartAddress;
            this.CountOfRegisters = countOfRegisters;

            this.Address = address;
        }

        /// <summary>
        /// Создает экземпляр <see cref="ModbusCommand"/> для отправки запросов 0x10 и 0x06.
        /// </summary>
        /// <param name="commandNumber">Тип запроса.</param>
        /// <param name="sendingMode">Режим отправки запроса.</param>
        /// <param name="registerStartAddress">Начальный адрес регистра.</param>
        /// <param name="countOfRegisters">Количество запрашиваемых регистров.</param>
        /// <param name="address">Адрес прибора.</param>
        /// <param name="value">Значения переменных.</param>
        public ModbusCommand(byte commandNumber, CommandSendingMode sendingMode, ushort registerStartAddress, byte countOfRegisters, byte address, byte[] value)
        {
            __ContractsRuntime.Requires<ArgumentOutOfRangeException>(commandNumber == ModbusUtils.ModbusWriteCommandNumber || commandNumber == ModbusUtils.ModbusWriteCommandNumberM370,
                Localization.strInvalidCommandNumberForThisConstructor, "commandNumber == 16 || commandNumber == 6");
            __ContractsRuntime.Requires<ArgumentException>(sendingMode == CommandSendingMode.WriteVariables || sendingMode == CommandSendingMode.WriteVariableM370,
                Localization.strInvalidCommandSendingMode, "sendingMode == CommandSendingMode.WriteVariables || sendingMode == CommandSendingMode.WriteVariableM370");
            // Value keeps the caller's array reference, so later changes the caller makes to that
            // array show up in the command.
            __ContractsRuntime.Requires<ArgumentNullException>(value != null,
                Localization.strValueIsNull, "value != null");

            this.ResponseData = new List<byte>();
            this.CommandNumber = commandNumber;
            this.SendingMode = sendingMode;
            this.Value = value;
            this.RegisterStartAddress = registerStartAddress;
            this.CountOfRegisters = countOfRegisters;

            this.Address = address;
        }

        #region IModbusCommand Implementation
        public List<byte> ResponseData { get; private set; }
        public byte CommandNumber { get; private set; }
        public CommandSendingMode SendingMode { get; private set; }
        public ushort RegisterStartAddress { get; private set; }
        public byte CountOfRegisters { get; private set; }

        public byte Address { get; private set; }
        /// <summary>
        /// Value is the only member with a public setter, so the payload can be swapped after
        /// construction; that assignment goes through no null check.
        /// </summary>
        public byte[] Value { get; set; }

        /// <summary>
        /// Загружает полученные данные в <see cref="ModbusCommand.ResponseData"/>.
        /// </summary>
        /// <param name="userData">Буфер, из которого будут читаться данные.</param>
        public virtual void LoadResponseFromBytes(byte[] userData)
        {
            __ContractsRuntime.Requires<ArgumentNullException>(userData != null, "userData", "userData != null");

            // Appends rather than replaces. Loading a 4-byte reply and then a 6-byte reply into
            // the same command leaves a 10-byte list.
            this.ResponseData.AddRange(userData);
        }
        #endregion
    }
}
