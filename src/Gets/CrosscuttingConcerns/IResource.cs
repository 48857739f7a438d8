/*
 * A lock that callers of one shared resource take around their work, so that they are serialized.
 */
namespace Gets.CrosscuttingConcerns
{
    public interface IResource
    {
        /// <summary>
        /// True while the calling thread holds the lock.
        /// </summary>
        bool HasOwnership { get; }

        /// <summary>
        /// Waits until the lock is free and takes it.
        /// </summary>
        void Lock();

        /// <summary>
        /// Waits at most millisecondsTimeout for the lock and tells whether it was taken.
        /// </summary>
        bool Lock(int millisecondsTimeout);

        /// <summary>
        /// Gives back one Lock of the calling thread.
        /// </summary>
        void Release();
    }
}
