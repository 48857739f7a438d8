/*
 * The device exception codes that a Modbus reply may carry, each with its message: the standard
 * codes 1-6, 8, 10 and 11, and the instruments' own 15, 16, 18 and 19.
 */
namespace ModbusSolution.CrosscuttingConcerns
{
    using System.Collections.Generic;
    using System.Linq;
    using ModbusSolution.HardwareAccess.Modbus;

    public static class ModbusDictionary
    {
        public static readonly Dictionary<byte, string> ErrorCode = new byte[] { 1, 2, 3, 4, 5, 6, 8, 10, 11, 15, 16, 18, 19 }
            .ToDictionary(code => code, code => string.Format(Localization.strDeviceError, code));
    }
}
