/*
 * Builds a dictionary of XML format descriptions on first access by deserializing the assembly's
 * embedded resources, then keeps it cached for later reads.
 */
using CYVANO.Converter.GenFormat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace CYVANO.Converter.Helpers
{
    internal static class RepositoryFormatDescription
    {
        private static Dictionary<string, XmlDescription> productToFormat = null;

        /// <summary>
        /// The first read runs Initialization; later reads return the cached dictionary.
        /// </summary>
        public static Dictionary<string, XmlDescription> ProductToFormat
        {
            get
            {
                if (productToFormat == null)
                {
                    Initialization();
                }
                return productToFormat;
            }
        }


        private static void Initialization()
        {
            var formats = new Dictionary<string, XmlDescription>();
            XmlSerializer z = new XmlSerializer(typeof(List<XPathInformationItem>));

            string[] uurr = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            try {
                // Any resource whose name contains the prefix anywhere is taken, and each one must
                // deserialize as a list of XPathInformationItem or the whole load fails.
                foreach (var item in uurr.Where(h => h.Contains("RR.Converter.Xml.")))
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(item);

                    var format = (List<XPathInformationItem>)z.Deserialize(stream);
                    stream.Close();

                    // Both substrings are removed wherever they occur, so a resource named with
                    // the prefix followed by Bond.xml gets the key Bond. Two resources that reduce
                    // to the same key make Add throw, which fails the load.
                    string Key = item.Replace("RR.Converter.Xml.", "").Replace(".xml", "");

                    formats.Add(Key, new XmlDescription(Key, format));
                }
                // Set in one assignment after the loop, so entries added before a failing resource
                // are dropped along with the local dictionary.
                productToFormat = formats;
            }
            catch (Exception ex)
            {
                // On failure the dictionary stays null, so a later access retries the load.
                throw new Exception("Инициализация не удалась!", ex);
            }
        }
    }
}
