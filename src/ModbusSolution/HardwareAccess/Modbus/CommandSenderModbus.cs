/*
 * Turns one high-level device command into a series of register-block Modbus requests and feeds
 * each reply back into the command. Send holds the shared resource lock for the whole series. For
 * the ReadOneVariable and write modes it splits the command's own range into blocks; for every other
 * SendingMode it uses a fixed address window and block size. Each block becomes a ModbusFrame via
 * buildFrame and goes through the frame transmitter's WriteRead. The reply's data bytes, cut to
 * its ByteCount, reach command.LoadResponseFromBytes in ascending address order.
 */
namespace ModbusSolution.HardwareAccess.Modbus
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Gets.CrosscuttingConcerns;

    /// <summary>
    /// Every request goes through one IFrameTransmitterModbus, and locking is delegated to the
    /// injected IResource, so callers sharing that resource are serialized with this sender.
    /// </summary>
    public class CommandSenderModbus : ICommandSenderModbus
    {
        private readonly IResource innerResource;
        private readonly IFrameTransmitterModbus frameTransmitter;

        /// <summary>
        /// Both dependencies are required; a null for either fails the contract with
        /// ArgumentNullException before any field is set.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "A Code Contract is used")]
        public CommandSenderModbus(IFrameTransmitterModbus frameTransmitter, IResource innerResource)
        {
            System.Diagnostics.Contracts.__ContractsRuntime.Requires<ArgumentNullException>(frameTransmitter != null, "frameTransmitter", "frameTransmitter != null");
            System.Diagnostics.Contracts.__ContractsRuntime.Requires<ArgumentNullException>(innerResource != null, "innerResource", "innerResource != null");

            this.frameTransmitter = frameTransmitter;
            this.innerResource = innerResource;
        }

        /// <summary>
        /// Reports the injected resource's ownership state as is; this class keeps no lock state of
        /// its own.
        /// </summary>
        public bool HasOwnership
        {
            get
            {
                return this.innerResource.HasOwnership;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "A Code Contract is used")]
        public void Send(IModbusCommand command)
        {
            System.Diagnostics.Contracts.__ContractsRuntime.Requires<ArgumentNullException>(command != null, "command", "command != null");

            // The lock is taken once for the whole multi-request series, so no other holder of the
            // same resource can slip frames in between the blocks of one command; the finally
            // block releases it even if a transfer throws.
            this.Lock();
            try
            {
                if (command.SendingMode == CommandSendingMode.ReadOneVariable)
                {
                    // ReadOneVariable mode reads the command's own range in blocks of at most 6 registers.
                    // The loop bound is inclusive, so when the count is a multiple of 6 the last
                    // pass lands exactly on the end address with 0 registers left, and the check
                    // below skips it. Example: start 10, count 8 reads 6 registers at 10, then 2
                    // at 16, and stops at 22.
                    for (ushort addr = command.RegisterStartAddress; addr <= command.RegisterStartAddress + command.CountOfRegisters; addr += 6)
                    {
                        // Below 6 registers the whole count is read in one pass; otherwise each
                        // pass takes 6, or whatever remains up to start+count, so Convert.ToByte
                        // only ever sees a remainder under 6.
                        byte regsToRead = command.CountOfRegisters < 6 ? command.CountOfRegisters : (command.RegisterStartAddress + command.CountOfRegisters) - addr < 6 ? Convert.ToByte(command.RegisterStartAddress + command.CountOfRegisters - addr) : (byte)6;
                        if ((command.RegisterStartAddress + command.CountOfRegisters) - addr < 6 && regsToRead < 6)
                        {
                            regsToRead = Convert.ToByte(command.RegisterStartAddress + command.CountOfRegisters - addr);
                        }

                        // Skips the zero-length final pass described above, and a command whose
                        // count is 0, so no empty request is sent.
                        if (regsToRead != 0)
                        {
                            // Address and register count are sent as two-byte big-endian arrays:
                            // on a little-endian host GetBytes puts the low byte first and Reverse
                            // swaps it, so address 16 becomes 00 10. The short cast makes the
                            // count two bytes wide.
                            ModbusFrame response = this.frameTransmitter.WriteRead(this.buildFrame(command, BitConverter.GetBytes(addr).Reverse().ToArray(), BitConverter.GetBytes((short)regsToRead).Reverse().ToArray()));
                            command.LoadResponseFromBytes(response.Data.Take(response.ByteCount).ToArray());
                        }
                    }
                }
                else if (command.SendingMode == CommandSendingMode.ReadIdentifyVariables)
                {
                    // Each fixed mode reads a model-specific address window through
                    // SendAndResponce(first address, last address, registers per request); here
                    // (0, 8, 6) sends two 6-register requests, at 0 and at 6.
                    this.SendAndResponce(command, 0, 8, 6);
                }
                else if (command.SendingMode == CommandSendingMode.ReadDynamicVariables)
                {
                    this.SendAndResponce(command, 16, 31, 16);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariables)
                {
                    // Multi-part reads run in the listed order under the same lock, so the command
                    // receives blocks 0–59, 60–63 and 64 onward one after another.
                    this.SendAndResponce(command, 0, 59, 6);
                    this.SendAndResponce(command, 60, 63, 4);
                    this.SendAndResponce(command, 64, 74, 6);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part1)
                {
                    this.SendAndResponce(command, 0, 59, 6);
                    this.SendAndResponce(command, 60, 63, 4);
                    this.SendAndResponce(command, 64, 75, 12);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part2)
                {
                    this.SendAndResponce(command, 79, 89, 11);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part3)
                {
                    this.SendAndResponce(command, 100, 119, 20);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part4)
                {
                    this.SendAndResponce(command, 178, 179, 2);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part5)
                {
                    // When the step does not divide the window, the last request still asks for
                    // the full step: 1024..1099 by 30 sends requests at 1024, 1054 and 1084, each
                    // for 30 registers.
                    this.SendAndResponce(command, 1024, 1099, 30);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part6)
                {
                    this.SendAndResponce(command, 1104, 1107, 4);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM390_Part7)
                {
                    this.SendAndResponce(command, 1119, 1153, 30);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T10_Part1)
                {
                    // Parts 1–3 are three adjacent 124-register windows covering 1022 to 1393,
                    // each fetched in a single request.
                    this.SendAndResponce(command, 1022, 1145, 124);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T10_Part2)
                {
                    this.SendAndResponce(command, 1146, 1269, 124);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T10_Part3)
                {
                    this.SendAndResponce(command, 1270, 1393, 124);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T10_Part4)
                {
                    this.SendAndResponce(command, 1464, 1481, 18);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part1)
                {
                    this.SendAndResponce(command, 1022, 1123, 102);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part2)
                {
                    this.SendAndResponce(command, 1240, 1341, 102);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part3)
                {
                    this.SendAndResponce(command, 1464, 1483, 20);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part4)
                {
                    this.SendAndResponce(command, 1600, 1661, 62);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part5)
                {
                    this.SendAndResponce(command, 1842, 1843, 2);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part6)
                {
                    this.SendAndResponce(command, 1934, 1941, 8);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part7)
                {
                    this.SendAndResponce(command, 2200, 2303, 104);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAllVariablesM360_T1_Part8)
                {
                    this.SendAndResponce(command, 3002, 3003, 2);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM360_T1)
                {
                    this.SendAndResponce(command, 1022, 1051, 30);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM360_T10)
                {
                    this.SendAndResponce(command, 1022, 1051, 30);
                }
                else if (command.SendingMode == CommandSendingMode.ReadDiagProcessVariableM360_T1)
                {
                    this.SendAndResponce(command, 1052, 1065, 14);
                }
                else if (command.SendingMode == CommandSendingMode.ReadDiagProcessVariableM360_T10)
                {
                    this.SendAndResponce(command, 1052, 1065, 14);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM390_Part1)
                {
                    this.SendAndResponce(command, 16, 35, 20);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM390_Part2)
                {
                    this.SendAndResponce(command, 100, 109, 10);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM390_Part3)
                {
                    this.SendAndResponce(command, 1146, 1149, 4);
                }
                else if (command.SendingMode == CommandSendingMode.ReadDynamicStatusM390)
                {
                    // A single one-register read at address 15.
                    this.SendAndResponce(command, 15, 15, 1);
                }
                else if (command.SendingMode == CommandSendingMode.ReadProcessVariableM370)
                {
                    this.SendAndResponce(command, 4112, 4129, 18);
                }
                else if (command.SendingMode == CommandSendingMode.ReadAlarmVariablesM370)
                {
                    this.SendAndResponce(command, 4130, 4133, 4);
                }
                else if (command.SendingMode == CommandSendingMode.WriteVariables)
                {
                    // Write mode splits the payload into chunks of at most 6 registers (12 bytes).
                    // valueList keeps the full original payload, because command.Value is
                    // overwritten with each chunk before buildFrame copies it into the frame;
                    // after the loop command.Value holds only the last chunk.
                    var valueList = command.Value.ToList<byte>();
                    int start = 0;
                    byte regsToWrite = command.CountOfRegisters;

                    ushort addr = command.RegisterStartAddress;
                    // Example: start 100, count 8, 16 payload bytes. The first pass writes 6
                    // registers from bytes 0–11 at 100, the second writes 2 registers from bytes
                    // 12–15 at 106, and then addr reaches 108 and the loop ends. The payload must
                    // hold at least count×2 bytes, or GetRange throws.
                    while (addr < command.RegisterStartAddress + command.CountOfRegisters)
                    {
                        if (command.CountOfRegisters < 6)
                        {
                            regsToWrite = command.CountOfRegisters;           // есть только одна транзакция для записи
                        }
                        else
                        {
                            if ((command.RegisterStartAddress + command.CountOfRegisters) - addr < 6)
                            {
                                regsToWrite = (byte)((command.RegisterStartAddress + command.CountOfRegisters) - addr);
                                command.Value = valueList.GetRange(start, regsToWrite * 2).ToArray();
                                start += regsToWrite * 2;
                            }
                            else
                            {
                                regsToWrite = 6;
                                command.Value = valueList.GetRange(start, 6 * 2).ToArray();
                                start += regsToWrite * 2;
                            }
                        }

                        ModbusFrame response = this.frameTransmitter.WriteRead(this.buildFrame(command, BitConverter.GetBytes(addr).Reverse().ToArray(), BitConverter.GetBytes((short)regsToWrite).Reverse().ToArray()));
                        command.LoadResponseFromBytes(response.Data.Take(response.ByteCount).ToArray());

                        // Advancing by the registers just written keeps addr in step with start,
                        // which moved by twice this amount.
                        addr += regsToWrite;
                    }
                }
                else if (command.SendingMode == CommandSendingMode.ReadInputRegister)
                {
                    // Input-register mode sends the whole count in one request, with no splitting
                    // into 6-register blocks; a zero count sends nothing.
                    ushort addr = command.RegisterStartAddress;
                    var regsToRead = command.CountOfRegisters;

                    if (regsToRead != 0)
                    {
                        ModbusFrame response = this.frameTransmitter.WriteRead(this.buildFrame(command, BitConverter.GetBytes(addr).Reverse().ToArray(), BitConverter.GetBytes((short)regsToRead).Reverse().ToArray()));
                        command.LoadResponseFromBytes(response.Data.Take(response.ByteCount).ToArray());
                    }
                }
            } 
            finally 
            {
                this.Release();
            }
        }

        public bool Lock(int millisecondsTimeout)
        {
            return this.innerResource.Lock(millisecondsTimeout);
        }

        public void Lock()
        {
            this.innerResource.Lock();
        }

        public void Release()
        {
            this.innerResource.Release();
        }

        /// <summary>
        /// Copies the function code and slave address from the command and takes the already
        /// big-endian address and count arrays. Only write mode attaches a payload, read from
        /// command.Value at call time, which is why the write loop sets Value before each call.
        /// </summary>
        private ModbusFrame buildFrame(IModbusCommand command, byte[] registerAddress, byte[] countOfRegisters)
        {
            var requestFrame = new ModbusFrame
                                   {
                                       CommandNumber = command.CommandNumber,
                                       SlaveAddress = command.Address,
                                       RegisterStartAddress = registerAddress,
                                       CountOfRegisters = countOfRegisters
                                   };
            if (command.SendingMode == CommandSendingMode.WriteVariables)
            {
                requestFrame.FillFrameData(command.Value.ToList<byte>());
            }

            return requestFrame;
        }

        /// <summary>
        /// Sends one request per step starting at startAddr while addr ≤ endAddr, each for
        /// regsToRead registers, and hands each reply's ByteCount data bytes to the command.
        /// Example: (60, 63, 4) sends one request at 60; (0, 59, 6) sends ten, at 0, 6, …, 54.
        /// regsToRead must be non-zero, or addr never advances.
        /// </summary>
        private void SendAndResponce(IModbusCommand command, ushort startAddr, ushort endAddr, ushort regsToRead)
        {
            for (ushort addr = startAddr; addr <= endAddr; addr += regsToRead)
            {
                ModbusFrame response = this.frameTransmitter.WriteRead(this.buildFrame(command, BitConverter.GetBytes(addr).Reverse().ToArray(), BitConverter.GetBytes(regsToRead).Reverse().ToArray()));
                command.LoadResponseFromBytes(response.Data.Take(response.ByteCount).ToArray());
            }
        }
    }
}
