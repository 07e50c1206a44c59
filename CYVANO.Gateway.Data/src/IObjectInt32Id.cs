namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// An entity keyed by a 32-bit identity column.
    /// </summary>
    public interface IObjectInt32Id
    {
        int Id { get; set; }
    }
}
