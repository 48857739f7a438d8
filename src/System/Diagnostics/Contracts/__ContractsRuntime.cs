/*
 * Checks method preconditions at run time and turns a failed one into a thrown exception of the
 * requested type. It first raises the contract-failed event to get a display message. It then uses
 * reflection to find a suitable constructor of TException.
 */
namespace System.Diagnostics.Contracts
{
    /// <summary>
    /// ContractHelper defines the default policy for contract violations.
    /// </summary>
    internal static class __ContractsRuntime
    {
        [ThreadStatic]
        internal static int insideContractEvaluation;        

        /// <summary>
        /// Allows a method to specify a condition for the parameters it receives. A method can use contracts to specify 
        /// preconditions, postconditions, and object invariants.
        /// Introduced in .Net 4.0 in System.Diagnostics.Contracts.Contract.Requires(System.Boolean 
        /// ,System.String)
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        internal static void Requires<TException>(bool condition, string msg, string conditionTxt)
            where TException : Exception
        {
            if (!condition)
            {
                string displayMsg = System.Runtime.CompilerServices.ContractHelper.RaiseContractFailedEvent(ContractFailureKind.Precondition, msg, conditionTxt, null);
                Exception exception = null;
                if (typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) }) != null)
                {
                    // Argument exceptions differ in parameter order. When the first parameter is
                    // paramName, as for ArgumentNullException, msg becomes the parameter name and
                    // the display text the message. Otherwise, as for ArgumentException, the
                    // display text comes first.
                    if (typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) }).GetParameters()[0].Name == "paramName")
                    {
                        exception = typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) }).Invoke(new object[] { msg, displayMsg }) as Exception;
                    }
                    else
                    {
                        exception = typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) }).Invoke(new object[] { displayMsg, msg }) as Exception;
                    }
                }
                else if (typeof(TException).GetConstructor(new Type[] { typeof(string) }) != null)
                {
                    // A type with only a message constructor gets the display text alone, and msg
                    // is dropped.
                    exception = typeof(TException).GetConstructor(new Type[] { typeof(string) }).Invoke(new object[] { displayMsg }) as Exception;
                }

                if (exception != null)
                {
                    throw exception;
                }
                else
                {
                    // With no usable constructor, an ArgumentException is thrown in place of
                    // TException, with msg as its parameter name.
                    throw new ArgumentException(displayMsg, msg);
                }
            }
        }
    }
}
