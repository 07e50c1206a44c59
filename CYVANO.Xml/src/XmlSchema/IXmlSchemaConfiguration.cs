/*
 * Read-only settings: a root folder, an active version number and an FpML version string.
 */
namespace CYVANO.Xml.XmlSchema
{
    public interface IXmlSchemaConfiguration
    {
        string RootFolder { get; }
        int ActiveVersion { get; }
        string FpmlVersion { get; }
    }
}
