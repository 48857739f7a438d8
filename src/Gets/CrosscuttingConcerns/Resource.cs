/*
 * A re-entrant per-thread lock: the thread that holds it may take it again, and must release it
 * as many times. One instance may serve both as a sender's lock and as a transmitter's base.
 */
namespace Gets.CrosscuttingConcerns
{
    using System.Threading;

    public class Resource : IResource
    {
        private readonly object sync = new object();

        public bool HasOwnership
        {
            get
            {
                return Monitor.IsEntered(this.sync);
            }
        }

        public void Lock()
        {
            Monitor.Enter(this.sync);
        }

        public bool Lock(int millisecondsTimeout)
        {
            return Monitor.TryEnter(this.sync, millisecondsTimeout);
        }

        public void Release()
        {
            Monitor.Exit(this.sync);
        }
    }
}
