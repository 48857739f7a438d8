/*
 * The log that the program owning this library hands in.
 */
namespace Gets.CrosscuttingConcerns
{
    public interface ILogger
    {
        void Debug(string message);
    }
}
