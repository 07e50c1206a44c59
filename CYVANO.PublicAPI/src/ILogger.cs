/*
 * Logging sink with two levels: Print for ordinary events, Error for failures.
 */
namespace CYVANO.PublicAPI
{
    public interface ILogger
    {
        void Print(string message);
        void Error(string message);
    }
}
