/*
 * Carries one Modbus request frame over a serial port through an NModbus RTU master and returns a
 * response frame. WriteRead checks the function code, takes this transmitter's own lock, opens the
 * port on first use and hands off to writeRead. writeRead chooses a holding or input register
 * read, or one of two write styles, by function code; it logs request and reply bytes in hex and
 * maps library and device errors to HardwareException. analyzeErrorCode turns device error codes
 * into messages and always throws.
 */
namespace ModbusSolution.HardwareAccess.Modbus
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Ports;
    using System.Linq;
    using Gets.CrosscuttingConcerns;
    using ModbusSolution.CrosscuttingConcerns;
    using global::Modbus;
    using global::Modbus.Device;

    public class FrameTransmitterModbus : Resource, IFrameTransmitterModbus
    {
        private readonly ILogger logger;
        private readonly SerialPort serialPort;
        /// <summary>
        /// When set, both timeouts use a fixed 132 ms delay instead of TotalDelay, and a reply
        /// timeout returns an empty response frame instead of throwing.
        /// </summary>
        private readonly bool isDeviceSearcher;
        
        /// <summary>
        /// Extra milliseconds added to both timeout bases when not searching; a value above
        /// int.MaxValue makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        public uint TotalDelay { get; set; }

        public FrameTransmitterModbus(SerialPort serialPort, ILogger logger, bool isDeviceSearcher)
        {
            this.serialPort = serialPort;
            this.logger = logger;
            this.isDeviceSearcher = isDeviceSearcher;
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1409:RemoveUnnecessaryCode", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "A Code Contract is used")]
        public ModbusFrame WriteRead(ModbusFrame frame)
        {
            // Only the four function codes handled in writeRead are accepted; any other code fails
            // the contract with ArgumentException.
            System.Diagnostics.Contracts.__ContractsRuntime.Requires<ArgumentException>(
                frame.CommandNumber == ModbusUtils.ModbusReadCommandNumber ||    // Only for Selroren 300, 305, 390, 360, 370
                frame.CommandNumber == ModbusUtils.ModbusReadInputRegisters ||   // Only for Selroren 370, 360
                frame.CommandNumber == ModbusUtils.ModbusWriteCommandNumber ||   // Only for Selroren 300, 305, 390, 360
                frame.CommandNumber == ModbusUtils.ModbusWriteCommandNumberM370,   // Only for Selroren 370
                "Wrong command number",
                "frame.CommandNumber is 0x03, 0x04, 0x10 or 0x06");

            // The base Resource lock serializes port access for all callers of this transmitter,
            // separately from the sender's lock, and the finally block releases it even if opening
            // the port or the transfer throws.
            base.Lock();
            ModbusFrame responseFrame;

            try
            {
                // The port is opened lazily on the first request and left open afterwards. An open
                // failure becomes a HardwareException naming the port, tagged with the same
                // true→true Data entry that analyzeErrorCode adds for hardware-class device
                // errors.
                if (!this.serialPort.IsOpen)
                {
                    try
                    {
                        this.serialPort.Open();
                    }
                    catch (SystemException ex)
                    {
                        throw new HardwareException(string.Format(Localization.strFailedToOpenComPort, this.serialPort.PortName)) { Data = { { true, true } } };
                    }
                }

                responseFrame = this.writeRead(frame);
            }
            finally
            {
                base.Release();
            }

            return responseFrame;
        }

        private ModbusFrame writeRead(ModbusFrame frameToSend)
        {
            // Serialized before the count and address arrays are reversed below. These bytes are
            // what gets logged and, for the standard write, where the payload comes from.
            var frameData = frameToSend.ToBytes();

            // responseFrame - кадр с ответом устройства
            var responseFrame = new ModbusFrame();
            byte[] countOfRegisters = frameToSend.CountOfRegisters;
            // The frame holds count and address big-endian; reversing gives the low-byte-first
            // layout BitConverter reads on a little-endian host, so 00 06 becomes 6.
            Array.Reverse(countOfRegisters);
            ushort regCount = BitConverter.ToUInt16(countOfRegisters, 0);
            byte[] registerStartAddress = frameToSend.RegisterStartAddress;
            Array.Reverse(registerStartAddress);
            ushort regStart = BitConverter.ToUInt16(registerStartAddress, 0);

            // Timeouts in ms are 200 for reads and 450 for writes, each plus the delay; TotalDelay
            // 100 gives a 300 ms read timeout and a 550 ms write timeout.
            int readTimeoutMs = 200;
            int writeTimeoutMs = 450;
            int totalDelayMs = this.isDeviceSearcher ? 132 : Convert.ToInt32(this.TotalDelay);

            ModbusSerialMaster master = ModbusSerialMaster.CreateRtu(this.serialPort);
            try
            {
                // Read path: the response frame copies the request header and, on success,
                // receives the register values as its data.
                if (frameToSend.CommandNumber == ModbusUtils.ModbusReadCommandNumber || frameToSend.CommandNumber == ModbusUtils.ModbusReadInputRegisters)
                {
                    master.Transport.ReadTimeout = readTimeoutMs + totalDelayMs;

                    try
                    {
                        responseFrame.SlaveAddress = frameToSend.SlaveAddress;
                        responseFrame.CommandNumber = frameToSend.CommandNumber;
                        responseFrame.RegisterStartAddress = frameToSend.RegisterStartAddress;
                        responseFrame.CountOfRegisters = frameToSend.CountOfRegisters;

                        ushort[] registers = null;

                        if (frameToSend.CommandNumber == ModbusUtils.ModbusReadCommandNumber)
                        {
                            registers = master.ReadHoldingRegisters(frameToSend.SlaveAddress, regStart, regCount);
                        }
                        else if (frameToSend.CommandNumber == ModbusUtils.ModbusReadInputRegisters)
                        {
                            registers = master.ReadInputRegisters(frameToSend.SlaveAddress, regStart, regCount);
                        }

                        var regData = new List<byte>();
                        // Each register is stored high byte first, so 0x1234 becomes 12 34, two
                        // data bytes per register.
                        foreach (ushort data in registers)
                        {
                            regData.AddRange(BitConverter.GetBytes(data).Reverse());
                        }

                        responseFrame.FillFrameData(regData.ToArray());      // заполняем данные полученными регистрами

                        string frameStr = string.Join(" ", frameData.Select(b => string.Format("{0:X2}", b)));
                        string responseStr = string.Join(" ", regData.Select(b => string.Format("{0:X2}", b)));
                        this.logger.Debug(string.Format("Запрос на чтение: {0}", frameStr));
                        this.logger.Debug(string.Format("Ответ: {0}", responseStr));
                    }
                    catch (SlaveException ex)
                    {
                        // Device exception codes 0 and 5 are ignored, and the frame is returned
                        // with its header but without FillFrameData being called; every other code
                        // goes to analyzeErrorCode, which throws.
                        byte errorCode = master.Transport.ExceptionCode;

                        switch (errorCode)
                        {
                            case 0:
                            case 5:
                                break;
                            default:
                                this.analyzeErrorCode(errorCode);
                                break;
                        }
                    }

                    return responseFrame;
                }

                // иначе это ModbusWriteCommandNumber или ModbusWriteCommandNumberM370
                master.Transport.WriteTimeout = writeTimeoutMs + totalDelayMs;
                master.Transport.ReadTimeout = writeTimeoutMs + totalDelayMs;

                // Write path: the payload is ByteCount bytes. The M370 variant takes them from the
                // start of the frame's Data; the other skips the first 7 bytes of the serialized
                // frame and takes ByteCount bytes from there.
                var modbusData = new List<byte>(frameToSend.ByteCount);

                if (frameToSend.CommandNumber == ModbusUtils.ModbusWriteCommandNumberM370)
                {
                    modbusData.AddRange(frameToSend.Data);
                    modbusData = modbusData.GetRange(0, frameToSend.ByteCount);
                }
                else
                {
                    modbusData.AddRange(frameData);
                    modbusData = modbusData.GetRange(7, frameToSend.ByteCount);
                }

                try
                {
                    byte[] response;
                    if (frameToSend.CommandNumber == ModbusUtils.ModbusWriteCommandNumberM370)
                    {
                        // The M370 write sends one register value built from the first two payload
                        // bytes read big-endian, so 01 F4 becomes 500.
                        var valueBytes = modbusData.ToArray();
                        Array.Reverse(valueBytes);
                        ushort value = BitConverter.ToUInt16(valueBytes, 0);
                        response = master.WriteUshortValue(frameToSend.SlaveAddress, regStart, value);
                    }
                    else
                    {
                        response = master.WriteMultipleBytes(frameToSend.SlaveAddress, regStart, modbusData.ToArray());
                    }

                    // Header fields are copied only after the write succeeds; on an ignored device
                    // exception the returned frame stays empty.
                    responseFrame.SlaveAddress = frameToSend.SlaveAddress;
                    responseFrame.CommandNumber = frameToSend.CommandNumber;
                    responseFrame.RegisterStartAddress = frameToSend.RegisterStartAddress;
                    responseFrame.CountOfRegisters = frameToSend.CountOfRegisters;

                    string frameStr = string.Join(" ", frameData.Select(b => string.Format("{0:X2}", b)));
                    string responseStr = string.Join(" ", response.Select(b => string.Format("{0:X2}", b)));

                    this.logger.Debug(string.Format("Запрос на запись: {0}", frameStr));
                    this.logger.Debug(string.Format("Ответ: {0}", responseStr));                
                }
                catch (SlaveException ex)
                {
                    // Same device-code handling as on the read path.
                    byte errorCode = master.Transport.ExceptionCode;

                    switch (errorCode)
                    {
                        case 0:
                        case 5:
                            break;
                        default:
                            this.analyzeErrorCode(errorCode);
                            break;
                    }
                }
            }
            catch (ModbusNewException ex)
            {
                // При отсутствии ответа со стороны прибора при его физическом отключении
                if (ex.InnerException is TimeoutException)
                {
                    // During device search a timeout is swallowed and an empty response frame is
                    // returned; otherwise it becomes the no-reply hardware error. Other library
                    // failures are reported with the inner exception's message.
                    if (!this.isDeviceSearcher)
                    {
                        throw new HardwareException(Localization.strNoReplyFromDevice) { Data = { { true, true } } };
                    }
                }
                else
                {
                    throw new HardwareException(string.Format(Localization.strErrorReceivingData, ex.InnerException.Message)) { Data = { { true, true } } };
                }
            }

            return responseFrame;
        }

        /// <summary>
        /// Never returns normally: a code missing from the dictionary throws the
        /// unknown-device-error exception, and a listed code throws a HardwareException carrying
        /// the dictionary message. Only codes 1–4, 15, 16, 18 and 19 get the true→true Data tag
        /// also used for port-open and timeout errors.
        /// </summary>
        private void analyzeErrorCode(byte errorCode)
        {
            string message;
            if (!ModbusDictionary.ErrorCode.TryGetValue(errorCode, out message))
            {
                throw new HardwareException(Localization.strUnknownDeviceError);
            }

            bool isHardwareError = errorCode == 1
                                   || errorCode == 2
                                   || errorCode == 3
                                   || errorCode == 4
                                   || errorCode == 15
                                   || errorCode == 16
                                   || errorCode == 18
                                   || errorCode == 19;

            var hardwareException = new HardwareException(string.Format(message));

            if (isHardwareError)
            {
                hardwareException.Data.Add(true, true);
            }

            throw hardwareException;
        }
    }
}
