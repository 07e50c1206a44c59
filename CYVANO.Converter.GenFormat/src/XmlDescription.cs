/*
 * Turns the XPath list built from the schema into numbered items. SelectEndedElementXPath gives
 * sequential ids to qualifying end paths and -1 to all others. For each item it keeps a full
 * version with documentation texts for the HTML renderer and a base copy for XML serialization.
 * The second constructor wraps already loaded base items with a file name, so the lookup methods
 * can find items by id or XPath and collect their ancestors.
 */
using proccess_xsd_build_xpath;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CYVANO.Converter.GenFormat
{
    public class XmlDescription
    {
        /// <summary>
        /// Set only by the second constructor and used only in lookup error messages, so it stays
        /// null after the first.
        /// </summary>
        private string fileName;

        public List<XPathFullInformationItem> FullXmlItems { get; set; }

        public List<XPathInformationItem> XmlItems { get; set; }

        /// <summary>
        /// Both lists are filled in the same order, so XmlItems[i] is the base copy of
        /// FullXmlItems[i].
        /// </summary>
        public XmlDescription(List<XPathInformation> xpathes)
        {
            FullXmlItems = SelectEndedElementXPath(xpathes);
            XmlItems = new List<XPathInformationItem>();
            foreach( XPathFullInformationItem xp in FullXmlItems)
                    XmlItems.Add(xp.ReturnBase());
        }

        public XmlDescription(string FileName, List<XPathInformationItem> xpathes)
        {
            XmlItems = new List<XPathInformationItem>();
            fileName = FileName;
            foreach (XPathInformationItem xp in xpathes)
                XmlItems.Add(xp);
        }

        /// <summary>
        /// File.Create replaces any existing file, and exceptions it throws are not caught. Only
        /// serialization errors are caught: they are printed and the method returns false. Only the
        /// base-typed XmlItems are written.
        /// </summary>
        public Boolean SaveXml(string FilePath)
        {
            bool result = false;
            using (FileStream fStream = File.Create(FilePath))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<XPathInformationItem>));
                    serializer.Serialize(fStream, XmlItems);
                    result = true;
                }
                catch (Exception err)
                {
                    Console.WriteLine(err);
                }
                finally
                {
                    fStream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps every input entry in order. A path already seen gets -1. Otherwise a path gets the
        /// next id, starting at 1, only when no path anywhere contains it plus "/" and it is either
        /// journal-marked or lacks "[min=0]". For example, given "a", "a/b" and "a/b/c", only
        /// "a/b/c" can be numbered.
        /// </summary>
        private List<XPathFullInformationItem> SelectEndedElementXPath(List<XPathInformation> AllXPathes)
        {
            int Id = 1;
            List<XPathFullInformationItem> AllXml = new List<XPathFullInformationItem>();

            foreach (XPathInformation xp in AllXPathes)
            {
                if (AllXml.Exists(item => item.xpathXml == xp.xpath)) //часть xpath сгенерированная по XSD могут повторяться
                {
                    AllXml.Add(new XPathFullInformationItem(-1, xp));
                    continue;
                }

                if (!AllXPathes.Exists(item => item.xpath.Contains(xp.xpath + "/")) && (xp.attributes.appinfo.Contains(AppInfo.JOURNAL) || !xp.xpathProperty.Contains("[min=0]")))
                {
                    AllXml.Add(new XPathFullInformationItem(Id++, xp));
                }
                else
                    AllXml.Add(new XPathFullInformationItem(-1, xp));
            }
            return AllXml;
        }

        /// <summary>
        /// Returns the first item with this id that is non-zero and has a non-empty XML path, and
        /// throws otherwise.
        /// </summary>
        public XPathInformationItem GetInformation(Int32 Id)
        {
            foreach (XPathInformationItem xp in XmlItems)
            {
               if(xp.id != 0 && xp.id == Id)
                {
                    if (!String.IsNullOrEmpty(xp.xpathXml))
                    {
                        return xp;
                    }

                }
            }
            throw new Exception(String.Format("Таблица {0}. Номер строки {1}. XPath не найден.", fileName, Id));
        }

        /// <summary>
        /// An empty or null argument never returns, because matches need a non-empty path.
        /// </summary>
        public XPathInformationItem GetInformation(String xpath)
        {
            foreach (XPathInformationItem xp in XmlItems)
            {


                if (xp.xpathXml == xpath)
                {
                    if (!String.IsNullOrEmpty(xp.xpathXml))
                    {
                        return xp;
                    }

                }
            }
            throw new Exception(String.Format("Таблица {0}. XPath {1} не найден.", fileName, xpath));
        }

        /// <summary>
        /// A parent is any item whose XML path is a substring of the given path and whose depth is
        /// smaller. The substring match is not limited to prefixes, and an empty path counts as a
        /// substring of every path.
        /// </summary>
        public List<XPathInformationItem> GetParents(XPathInformationItem XPath)
        {
            List<XPathInformationItem> Parents = new List<XPathInformationItem>();
            foreach (XPathInformationItem xp in XmlItems)
            {
                if (XPath.xpathXml.Contains(xp.xpathXml) && xp.xmlPathLen < XPath.xmlPathLen)
                    Parents.Add(xp);
            }

            return Parents;
        }
    }

    /// <summary>
    /// The new fields hide the base xpathXsd and xsdPathLen. The constructor fills both copies with
    /// the same values, so reads through either type agree.
    /// </summary>
    public class XPathFullInformationItem : XPathInformationItem
    {
        public bool isAppInfoSkip = false;
        public List<EnumerationItem> enumsList = null;
        public new string xpathXsd = "";
        public Doc title = new Doc();
        public Doc spec = new Doc();
        public new int xsdPathLen = 0;


        public XPathFullInformationItem(Int32 Id, XPathInformation XPathInfo) : base(Id, XPathInfo)
        {
            title = XPathInfo.attributes.title;
            spec = XPathInfo.attributes.spec;
            // HtmlDescription leaves out the tree node and panel of items with this flag set.
            isAppInfoSkip = XPathInfo.attributes.IsAppInfoSkip();
            xpathXsd = XPathInfo.xpath_xsd;
            enumsList = XPathInfo.enumsList;
            xsdPathLen = XPathInfo.xpathXsdLenth;
        }

        /// <summary>
        /// Builds a plain base instance for serialization. XmlSerializer, typed to the base list,
        /// would reject the derived type. Titles, specs, enumerations and the skip flag are left
        /// out.
        /// </summary>
        public XPathInformationItem ReturnBase()
        {
            XPathInformationItem xp = new XPathInformationItem();

            xp.id = id;
            xp.xpathXsd = xpathXsd;
            xp.xpathXml = xpathXml;
            xp.xpathProperty = xpathProperty;
            xp.maxOccurs = maxOccurs;
            xp.minOccurs = minOccurs;
            xp.elementNs = elementNs;
            xp.elementName = elementName;
            xp.xmlPathLen = xmlPathLen;
            xp.xsdPathLen = xsdPathLen;
            xp.elementPrefix = elementPrefix;
            xp.elementType = elementType;

            return xp;
        }
    }

    public class XPathInformationItem
    {

        public Int32 id = -1;

        public string elementName = "";

        public string elementPrefix = "";

        public string elementNs = "";

        public string xpathXml = "";

        public string xpathXsd = "";

        public string xpathProperty = "";

        public string minOccurs = "-1";

        public string maxOccurs = "-1";

        public int xmlPathLen = 0;

        public int xsdPathLen = 0;

        public string elementType = "";

        public XPathInformationItem()
        {
        }

        public XPathInformationItem(Int32 Id, XPathInformation XPathInfo)
        {
            id = Id;
            xpathXml = XPathInfo.xpath;
            xpathXsd = XPathInfo.xpath_xsd;
            xpathProperty = XPathInfo.xpathProperty;
            maxOccurs = XPathInfo.attributes.maxOcc;
            minOccurs = XPathInfo.attributes.minOcc;
            elementNs = XPathInfo.elementNs;
            elementName = XPathInfo.elementName;
            xmlPathLen = XPathInfo.xpathXmlLenth;
            xsdPathLen = XPathInfo.xpathXsdLenth;
            elementPrefix = XPathInfo.elementPrefix;
            // The element type prefers typeBase and falls back to type when typeBase is null or
            // empty.
            elementType = !String.IsNullOrEmpty(XPathInfo.attributes.typeBase) ? XPathInfo.attributes.typeBase : XPathInfo.attributes.type;
        }
    }
}
