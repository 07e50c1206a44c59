/*
 * Loads format descriptions from embedded XML resources on first access and keeps them in a static
 * dictionary keyed by product code. ProductToFormat calls Initialization while the field is null.
 * The field is set only after every matching resource has been read, so a failure leaves it null
 * and the next access tries again.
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
    private static Dictionary<string, XmlDescription> productToFormat;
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
      XmlSerializer serializer = new XmlSerializer(typeof(List<XPathInformationItem>));
      string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
      try
      {
        foreach (string xmlResourceName in resourceNames)
        {
          // The resource name is matched by substring. The key is the name with the prefix and
          // ".xml" removed, so "CYVANO.Converter.Xml.X.xml" gives "X". A duplicate key throws
          // from Add.
          if (xmlResourceName.Contains("CYVANO.Converter.Xml."))
          {
            // Each matching resource must deserialize as a List<XPathInformationItem>. Any
            // failure, including a duplicate key, is rethrown wrapped in a new exception.
            Stream reader = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(xmlResourceName);
            List<XPathInformationItem> in_elements = (List<XPathInformationItem>)serializer.Deserialize(reader);
            reader.Close();
            string instrCode = xmlResourceName.Replace("CYVANO.Converter.Xml.", "").Replace(".xml", "");
            formats.Add(instrCode, new XmlDescription(instrCode, in_elements));

          }
        }
        productToFormat = formats;
      }
      catch (Exception ex)
      {
        throw new Exception("Инициализация не удалась!", ex);
      }
    }
  }
}
