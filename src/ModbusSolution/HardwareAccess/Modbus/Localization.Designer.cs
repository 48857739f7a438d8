namespace ModbusSolution.HardwareAccess.Modbus
{
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Localization
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localization()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ModbusSolution.HardwareAccess.Modbus.Localization", typeof(Localization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Device error (error code = {0}).
        /// </summary>
        internal static string strDeviceError
        {
            get
            {
                return ResourceManager.GetString("strDeviceError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ModBus response packet forming error occurred ({0}).
        /// </summary>
        internal static string strErrorReceivingData
        {
            get
            {
                return ResourceManager.GetString("strErrorReceivingData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to open COM port {0}.
        /// </summary>
        internal static string strFailedToOpenComPort
        {
            get
            {
                return ResourceManager.GetString("strFailedToOpenComPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The command number to receive must be the same as for the command being sent.
        /// </summary>
        internal static string strIncorrectCommandNumberInTheFrame
        {
            get
            {
                return ResourceManager.GetString("strIncorrectCommandNumberInTheFrame", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specified code {0} must have {1} command sending mode..
        /// </summary>
        internal static string strInvalidCommandNumberForThisConstructor
        {
            get
            {
                return ResourceManager.GetString("strInvalidCommandNumberForThisConstructor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sending mode for received {0}-command is not equal to {1}.
        /// </summary>
        internal static string strInvalidCommandSendingMode
        {
            get
            {
                return ResourceManager.GetString("strInvalidCommandSendingMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Doesn&apos;t reply.
        /// </summary>
        internal static string strNoReplyFromDevice
        {
            get
            {
                return ResourceManager.GetString("strNoReplyFromDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data packet is too short (need {0} for Address).
        /// </summary>
        internal static string strNotEnoughBytesForAddress
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughBytesForAddress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data packet is too short (need {0} for Byte Count).
        /// </summary>
        internal static string strNotEnoughBytesForByteCount
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughBytesForByteCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data packet is too short (need {0} for Check byte).
        /// </summary>
        internal static string strNotEnoughBytesForCheckByte
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughBytesForCheckByte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data packet is too short (need {0} for Command number).
        /// </summary>
        internal static string strNotEnoughBytesForCommandNumber
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughBytesForCommandNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough data for packet fields.
        /// </summary>
        internal static string strNotEnoughBytesForFields
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughBytesForFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The offset cannot be negative.
        /// </summary>
        internal static string strOffsetCantBeNegative
        {
            get
            {
                return ResourceManager.GetString("strOffsetCantBeNegative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device has returned an error, which it has failed to identify..
        /// </summary>
        internal static string strUnknownDeviceError
        {
            get
            {
                return ResourceManager.GetString("strUnknownDeviceError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The (return value).Data is null.
        /// </summary>
        internal static string strValueIsNull
        {
            get
            {
                return ResourceManager.GetString("strValueIsNull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The response contains incorrect byte count (expected {0} byte, actual {1}).
        /// </summary>
        internal static string strWrongByteCount
        {
            get
            {
                return ResourceManager.GetString("strWrongByteCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The response contains an incorrect checksum mask (expected {0}, actual {1}).
        /// </summary>
        internal static string strWrongCheckByte
        {
            get
            {
                return ResourceManager.GetString("strWrongCheckByte", resourceCulture);
            }
        }
    }
}
