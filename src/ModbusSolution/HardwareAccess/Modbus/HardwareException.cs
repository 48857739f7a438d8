namespace ModbusSolution.HardwareAccess.Modbus
{
    using System;
    using System.Runtime.Serialization;
    using Gets.CrosscuttingConcerns;
    using ModbusSolution.CrosscuttingConcerns;

#if !SILVERLIGHT
    [Serializable]
#endif
    public class HardwareException : ModbusMasterException
    {
        public HardwareException()
        {
        }

        public HardwareException(string message)
            : base(message)
        {
        }

        public HardwareException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

#if !SILVERLIGHT
        protected HardwareException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
#endif
    }
}
