namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// An entity keyed by a 64-bit identity column.
    /// </summary>
    public interface IObjectInt64Id
    {
        long Id { get; set; }
    }
}
