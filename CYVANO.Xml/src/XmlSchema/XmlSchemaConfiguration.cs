using System.Configuration;

namespace CYVANO.Xml.XmlSchema
{
    /// <summary>
    /// Represents current XML Schema configuration
    /// </summary>
    public static class XmlSchemaConfiguration
    {
        private static IXmlSchemaConfiguration _current;

        /// <summary>
        /// Current XML Schema configuration
        /// </summary>
        public static IXmlSchemaConfiguration Current
        {
            get
            {
                // Lazy and unsynchronised: concurrent first reads may each load the section, and
                // the last one assigned wins.
                if (_current == null)
                {
                    XmlSchemaConfigurationSection xmlSchemaConfigurationSection =
                        (XmlSchemaConfigurationSection)ConfigurationManager.GetSection("repo/xsdSchema");

                    if (xmlSchemaConfigurationSection == null)
                    {
                        // Without a "repo/xsdSchema" section the defaults apply and the active
                        // version is 1, the section's default, not the cache's placeholder -1.
                        xmlSchemaConfigurationSection = new XmlSchemaConfigurationSection
                            {
                                ActiveVersion = 1
                            };
                    }

                    _current = xmlSchemaConfigurationSection;
                }

                return _current;
            }
            // Lets callers set a configuration directly and bypass the configuration file.
            set { _current = value; }
        }
    }
}
