namespace MainSolution.HardwareAccess.Ucp
{
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MainSolution.HardwareAccess.Ucp.Localization", typeof(Localization).Assembly);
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
        ///   Looks up a localized string similar to The number of available data bytes is less than in &apos;Byte Count&apos; field (byte count = {0}, number of available bytes = {1}).
        /// </summary>
        internal static string strDataBytesLessThanInByteCount
        {
            get
            {
                return ResourceManager.GetString("strDataBytesLessThanInByteCount", resourceCulture);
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
        ///   Looks up a localized string similar to Incorrect UCP message : check byte not found.
        /// </summary>
        internal static string strInvalidCheckByte
        {
            get
            {
                return ResourceManager.GetString("strInvalidCheckByte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect UCP message : {0}.
        /// </summary>
        internal static string strInvalidCommandFormat
        {
            get
            {
                return ResourceManager.GetString("strInvalidCommandFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The UCP command number must be between 0 and 63.
        /// </summary>
        internal static string strInvalidUcpCommandNumber
        {
            get
            {
                return ResourceManager.GetString("strInvalidUcpCommandNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect UCP frame delimiter.
        /// </summary>
        internal static string strInvalidUcpDelimiter
        {
            get
            {
                return ResourceManager.GetString("strInvalidUcpDelimiter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough response data for byte count.
        /// </summary>
        internal static string strNotEnoughDataForByteCount
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughDataForByteCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough response data for check byte.
        /// </summary>
        internal static string strNotEnoughDataForCheckByte
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughDataForCheckByte", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough response data for command number.
        /// </summary>
        internal static string strNotEnoughDataForCommandNumber
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughDataForCommandNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not enough data for packet fields.
        /// </summary>
        internal static string strNotEnoughDataForFields
        {
            get
            {
                return ResourceManager.GetString("strNotEnoughDataForFields", resourceCulture);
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
        ///   Looks up a localized string similar to Too few response bytes for filling command status bytes (command status byte count = {0}, response byte count = {1}).
        /// </summary>
        internal static string strTooFewResponseByteForFillingCommandStatusBytes
        {
            get
            {
                return ResourceManager.GetString("strTooFewResponseByteForFillingCommandStatusBytes", resourceCulture);
            }
        }
    }
}
