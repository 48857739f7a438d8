/*
 * Declares the request modes for the instruments and the contracts between commands, frame
 * transport and command sending. CommandSendingMode names each kind of read or write, including
 * multi-part reads for the M390 and M360 models. ModbusCommand checks the mode against the
 * function code at construction. IModbusCommand is what a command sender takes in, and
 * IFrameTransmitterModbus trades one frame for its reply. Enum members take implicit values from
 * zero in declaration order, so inserting or reordering a member changes the numeric value of
 * every later one.
 */
using System.Collections.Generic;

namespace ModbusSolution.HardwareAccess.Modbus
{
    /// <summary>
    /// Режимы отправки запросов.
    /// </summary>
    public enum CommandSendingMode
    {
        /// <summary>
        /// Чтение значение переменной.
        /// </summary>
        ReadOneVariable,

        /// <summary>
        /// Идентификация переменных.
        /// </summary>
        ReadIdentifyVariables,

        /// <summary>
        /// Запись значений переменных.
        /// </summary>
        WriteVariables,

        /// <summary>
        /// Запись значений переменных M370.
        /// </summary>
        WriteVariableM370,

        /// <summary>
        /// Чтение входных регистров.
        /// </summary>
        ReadInputRegister,

        /// <summary>
        /// Like every mode except WriteVariables, ReadAllVariables passes the read constructor of
        /// ModbusCommand, so it can be paired with function code 0x03 or 0x04.
        /// </summary>
        ReadAllVariables,
        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 1.
        /// </summary>
        ReadAllVariablesM390_Part1,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 2.
        /// </summary>
        ReadAllVariablesM390_Part2,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 3.
        /// </summary>
        ReadAllVariablesM390_Part3,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 4.
        /// </summary>
        ReadAllVariablesM390_Part4,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 5.
        /// </summary>
        ReadAllVariablesM390_Part5,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 6.
        /// </summary>
        ReadAllVariablesM390_Part6,

        /// <summary>
        /// Чтение "жирных" переменных для М390, часть 7.
        /// </summary>
        ReadAllVariablesM390_Part7,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T10, часть 1.
        /// </summary>
        ReadAllVariablesM360_T10_Part1,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T10, часть 2.
        /// </summary>
        ReadAllVariablesM360_T10_Part2,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T10, часть 3.
        /// </summary>            
        ReadAllVariablesM360_T10_Part3,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T10, часть 4.
        /// </summary>
        ReadAllVariablesM360_T10_Part4,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 1.
        /// </summary>
        ReadAllVariablesM360_T1_Part1,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 2.
        /// </summary>
        ReadAllVariablesM360_T1_Part2,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 3.
        /// </summary>
        ReadAllVariablesM360_T1_Part3,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 4.
        /// </summary>
        ReadAllVariablesM360_T1_Part4,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 5.
        /// </summary>
        ReadAllVariablesM360_T1_Part5,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 6.
        /// </summary>
        ReadAllVariablesM360_T1_Part6,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 7.
        /// </summary>
        ReadAllVariablesM360_T1_Part7,

        /// <summary>
        /// Чтение "жирных" переменных для М360-T1, часть 8.
        /// </summary>
        ReadAllVariablesM360_T1_Part8,

        /// <summary>
        /// Чтение всех динамических переменных.
        /// </summary>
        ReadDynamicVariables,

        /// <summary>
        /// Чтение переменных пр-сса для М360-T1.
        /// </summary>
        ReadProcessVariableM360_T1,

        /// <summary>
        /// Чтение диагностических переменных для М360-T1.
        /// </summary>
        ReadDiagProcessVariableM360_T1,

        /// <summary>
        /// Чтение переменных пр-сса для М360-T10.
        /// </summary>
        ReadProcessVariableM360_T10,

        /// <summary>
        /// Чтение диагностических переменных для М360-T10.
        /// </summary>
        ReadDiagProcessVariableM360_T10,

        /// <summary>
        /// Чтение переменных пр-сса для М390, часть 1.
        /// </summary>
        ReadProcessVariableM390_Part1,

        /// <summary>
        /// Чтение переменных пр-сса для М390, часть 2.
        /// </summary>
        ReadProcessVariableM390_Part2,

        /// <summary>
        /// Чтение переменных пр-сса для М390, часть 3.
        /// </summary>
        ReadProcessVariableM390_Part3,

        /// <summary>
        /// Чтение статусов для М390.
        /// </summary>
        ReadDynamicStatusM390,

        /// <summary>
        /// Чтение пр-ных переменных для M370.
        /// </summary>
        ReadProcessVariableM370,
        /// <summary>
        /// Чтение аварийных переменных для M370.
        /// </summary>
        ReadAlarmVariablesM370
    }

    public interface ICommandSenderModbus : Gets.CrosscuttingConcerns.IResource
    {
        /// <summary>
        /// The command arrives with its function code, mode, register range, device address and,
        /// for writes, Value already fixed at construction. ResponseData and LoadResponseFromBytes
        /// are the members through which a reply can be stored on it.
        /// </summary>
        void Send(IModbusCommand command);
    }

    public interface IFrameTransmitterModbus : Gets.CrosscuttingConcerns.IResource
    {
        /// <summary>
        /// ModbusFrame is a struct, so the request is copied in and the reply comes back as a
        /// separate value. Field assignments inside an implementation never reach the caller's
        /// frame, though changes to the contents of its shared arrays would.
        /// </summary>
        ModbusFrame WriteRead(ModbusFrame frame);
        /// <summary>
        /// Readable and settable on every transmitter; being unsigned, it cannot go below zero.
        /// </summary>
        uint TotalDelay { get; set; }
    }

    /// <summary>
    /// Apart from Value, every member is read-only through this interface. The ResponseData list
    /// itself cannot be replaced, but its contents can change, and ModbusCommand appends to it on
    /// each load.
    /// </summary>
    public interface IModbusCommand
    {
        /// <summary>
        /// Ответ устройства.
        /// </summary>
        List<byte> ResponseData { get; }
        /// <summary>
        /// Тип запроса
        /// </summary>
        byte CommandNumber { get; }
        /// <summary>
        /// Режим отправки запроса.
        /// </summary>
        CommandSendingMode SendingMode { get; }
        /// <summary>
        /// Начальный адрес регистра.
        /// </summary>
        ushort RegisterStartAddress { get; }
        /// <summary>
        /// Количество запрашиваемых регистров.
        /// </summary>
        byte CountOfRegisters { get; }
        /// <summary>
        /// Адрес прибора.
        /// </summary>
        byte Address { get; }
        /// <summary>
        /// Информация об изменяемых переменных.
        /// </summary>
        byte[] Value { get; set; }

        /// <summary>
        /// Загружает полученные данные в <see cref="IModbusCommand.ResponseData"/>.
        /// </summary>
        /// <param name="userData">Буфер, из которого будут читаться данные.</param>
        void LoadResponseFromBytes(byte[] userData);
    }
}
