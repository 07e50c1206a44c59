namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class NullLogger : ILogger
    {
        public static readonly NullLogger Instance = new NullLogger();

        public void Print(string message)
        {
        }

        public void Error(string message)
        {
        }
    }
}
