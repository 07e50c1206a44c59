namespace CYVANO.Gateway.Interfaces
{
    /// <summary>
    /// Info and Error also show in the status bar; Verbose goes to the service messages list only.
    /// </summary>
    public enum ServiceMessageType
    {
        Info,
        Error,
        Verbose
    }
}
