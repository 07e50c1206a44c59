namespace CYVANO.Gateway.Data.Interfaces
{
    /// <summary>
    /// Hands out new connections to one database.
    /// </summary>
    public interface IDatabaseTools<T>
    {
        T Create();
    }
}
