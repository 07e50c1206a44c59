/*
 * Maps the rootFolder, activeVersion and fpmlVersion attributes of a configuration section onto
 * typed properties, which are stored in the base ConfigurationSection's property bag. It exposes
 * them through IXmlSchemaConfiguration. The defaults are "xsd", 1 and "5-7", and XmlSchemaCache
 * combines RootFolder with the version number to find a schema folder.
 */
using System.Configuration;
using System.Diagnostics;

namespace CYVANO.Xml.XmlSchema
{
    [DebuggerDisplay("{RootFolder}, {ActiveVersion}")]
    public sealed class XmlSchemaConfigurationSection: ConfigurationSection, IXmlSchemaConfiguration
    {
        private const string SchemasRootFolderParamName = "rootFolder";
        private const string ActiveVersionParamName = "activeVersion";
        private const string FpmlVersionParamName = "fpmlVersion";
        private const string IsPhysicalFolderParamName = "isPhysicalFolder";

        /// <summary>
        /// With IsRequired, an attribute missing from a loaded configuration file is reported as a
        /// configuration error, while the default serves sections created in code.
        /// </summary>
        [ConfigurationProperty(SchemasRootFolderParamName, IsRequired = true, DefaultValue = "xsd")]
        public string RootFolder
        {
            get { return (string)base[SchemasRootFolderParamName]; }
            set { base[SchemasRootFolderParamName] = value; }
        }

        [ConfigurationProperty(ActiveVersionParamName, IsRequired = true, DefaultValue = 1)]
        public int ActiveVersion
        {
            get { return (int)base[ActiveVersionParamName]; }
            set { base[ActiveVersionParamName] = value; }
        }

        [ConfigurationProperty(FpmlVersionParamName, IsRequired = true, DefaultValue = "5-7")]
        public string FpmlVersion
        {
            get { return (string)base[FpmlVersionParamName]; }
            set { base[FpmlVersionParamName] = value; }
        }
    }
}
