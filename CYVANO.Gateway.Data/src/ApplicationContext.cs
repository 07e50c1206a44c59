namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// What the migration tools know of the database they work on.
    /// </summary>
    public class ApplicationContext
    {
        public string DatabaseName { get; set; }
    }
}
