namespace CYVANO.Xml.Documents
{
    /// <summary>
    /// Serialization contract for documents and messages.
    /// </summary>
    public interface IXrSerializable
    {
        /// <summary>
        /// Method serializes current object and returns XML representation string
        /// </summary>
        /// <returns>XML representation string</returns>
        string ToXml();

        /// <summary>
        /// Method serializes current object and returns XML UTF8 representation byte array
        /// </summary>
        /// <returns>XML UTF8 representation byte array</returns>
        byte[] ToByteArray();
    }
}
