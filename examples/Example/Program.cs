/*
 * The library's start for a user, doing the caller's part and no more: it creates a
 * FrameTransmitterModbus on the given port, with an ILogger that writes to the console, and a
 * CommandSenderModbus over it that shares its lock. It then reads 8 registers, writes 8 new values
 * there, reads them back, reads input registers and one fixed M390 window, and prints each
 * command's ResponseData in hex. A HardwareException prints its message.
 * Usage: Example PORT [UNIT]   (UNIT is the device address, 1 by default)
 */
namespace Example
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using Gets.CrosscuttingConcerns;
    using ModbusSolution.HardwareAccess.Modbus;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: Example PORT [UNIT]");
                return 2;
            }

            byte unit = args.Length > 1 ? byte.Parse(args[1]) : (byte)1;
            byte[] newValues = Enumerable.Range(0, 16).Select(i => (byte)(0xA0 + i)).ToArray();

            using (var serialPort = new SerialPort(args[0], 9600))
            {
                var transmitter = new FrameTransmitterModbus(serialPort, new ConsoleLogger(), false);
                var sender = new CommandSenderModbus(transmitter, transmitter);
                try
                {
                    Send(sender, "Read 8 registers at 100", new ModbusCommand(ModbusUtils.ModbusReadCommandNumber, CommandSendingMode.ReadOneVariable, 100, 8, unit));
                    Send(sender, "Write 8 registers at 100", new ModbusCommand(ModbusUtils.ModbusWriteCommandNumber, CommandSendingMode.WriteVariables, 100, 8, unit, newValues));
                    Send(sender, "Read them back", new ModbusCommand(ModbusUtils.ModbusReadCommandNumber, CommandSendingMode.ReadOneVariable, 100, 8, unit));
                    Send(sender, "Read 4 input registers at 0", new ModbusCommand(ModbusUtils.ModbusReadInputRegisters, CommandSendingMode.ReadInputRegister, 0, 4, unit));
                    Send(sender, "Read the M390 window, part 1", new ModbusCommand(ModbusUtils.ModbusReadCommandNumber, CommandSendingMode.ReadAllVariablesM390_Part1, 0, 0, unit));
                }
                catch (HardwareException ex)
                {
                    Console.WriteLine("Hardware error: " + ex.Message);
                    return 1;
                }
            }

            return 0;
        }

        private static void Send(ICommandSenderModbus sender, string title, IModbusCommand command)
        {
            sender.Send(command);
            Console.WriteLine("{0}: {1}", title, string.Join(" ", command.ResponseData.Select(b => b.ToString("X2"))));
        }

        private class ConsoleLogger : ILogger
        {
            public void Debug(string message)
            {
                Console.WriteLine("  " + message);
            }
        }
    }
}
