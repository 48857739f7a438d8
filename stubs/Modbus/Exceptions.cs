/*
 * Part of the stand-in for the customised NModbus library: the two exceptions that its master
 * throws. SlaveException is a device exception reply; ModbusNewException wraps any other failure.
 */
namespace Modbus
{
    using System;

    public class SlaveException : Exception
    {
        public SlaveException(string message)
            : base(message)
        {
        }
    }

    public class ModbusNewException : Exception
    {
        public ModbusNewException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
