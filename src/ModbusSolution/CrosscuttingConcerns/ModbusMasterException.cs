/*
 * The base of the exceptions that the Modbus master raises.
 */
namespace ModbusSolution.CrosscuttingConcerns
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Marked serializable so the exception can be serialized; the protected constructor below
    /// supplies the path that rebuilds it.
    /// </summary>
    [Serializable]
    public class ModbusMasterException : Exception
    {
        public ModbusMasterException()
        {
        }

        public ModbusMasterException(string message)
            : base(message)
        {
        }

        public ModbusMasterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; derived exceptions call it from their own
        /// serialization constructors.
        /// </summary>
        protected ModbusMasterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
