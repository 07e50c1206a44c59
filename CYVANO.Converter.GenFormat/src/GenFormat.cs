/*
 * Turns an XSD schema into documentation for each product. For each product name, Create gathers
 * the XPaths under the schema's top-level element of that name. It saves them as an XML list under
 * SavePath/Xml and renders an HTML page under SavePath/Html. HtmlDescription builds the page as a
 * jsTree navigation tree on the left and one hidden detail panel per path on the right. Each tree
 * link is tied to its panel by an anchor value that CreateTag_a derives from the XSD path.
 * HtmlDocsBuild walks the list depth-first and removes each item it places, so the list it is
 * given is consumed; the page language sits in a static field that Create sets before any helper
 * reads it.
 */
using CYVANO.Converter.GenFormat.Html;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using proccess_xsd_build_xpath;
using XmlPrintForm.Common;

namespace CYVANO.Converter.GenFormat
{
    public static class CreateFormat
    {
        /// <summary>
        /// The schema is loaded once and shared by every product in the loop. Both output folders
        /// are created only if absent, so repeated runs reuse them. Each product writes
        /// &lt;product&gt;.xml and &lt;product&gt;.html, and File.Create inside SaveXml replaces an
        /// existing XML file. The namespace argument is always "rtsrep" and the page language is
        /// always "ru" here.
        /// </summary>
        public static void Create(string FullSchemaPath, List<string> Products, string SavePath)
        {
            var schema = new System.Xml.XmlDocument();
            schema.Load(FullSchemaPath);

            var XmlPath = Path.Combine(SavePath, "Xml");
            if (!Directory.Exists(XmlPath))
                Directory.CreateDirectory(XmlPath);

            var HtmlPath = Path.Combine(SavePath, "Html");
            if (!Directory.Exists(HtmlPath))
                Directory.CreateDirectory(HtmlPath);

            foreach (string product in Products)
            {
                Console.WriteLine("Create XmlDescription: {0}", product);
                var xpathes = GetXPath(schema, product, "rtsrep");

                var xmlDescr = new XmlDescription(xpathes);
                // SaveXml catches serialization errors, prints them and returns false, so the loop
                // still goes on to build the HTML for the same product.
                xmlDescr.SaveXml(Path.Combine(XmlPath, product + ".xml"));

                Console.WriteLine("Create HtmlDescription: {0}", product);
                // The XML file is saved first because HtmlDescription.Create removes entries from
                // FullXmlItems while rendering, leaving the list consumed after this call.
                var htmldoc = HtmlDescription.Create(xmlDescr.FullXmlItems, "ru");
                htmldoc.Save(Path.Combine(HtmlPath, product + ".html"));
            }
        }

        /// <summary>
        /// Builds the XPath list for one product by handing BuildXPathes.Build three things: an
        /// empty substitution list, three fixed XPath prefixes to skip, and an XPath query that
        /// selects the top-level xsd:element whose name attribute equals the product name.
        /// </summary>
        private static List<XPathInformation> GetXPath(XmlDocument schema, string product, string ns)
        {
            var substitutionProducts = new List<string>();

            var _xsd_Skiping = new List<string>();
            _xsd_Skiping.Add("fpml:basket/fpml:basketConstituent/fpml:basket/");
            _xsd_Skiping.Add("rtsotc:signedDocument/rtsotc:document/rtsotc:template");
            _xsd_Skiping.Add("rtsotc:signedDocument/rtsotc:document/rtsotc:masterAgreement");

            return BuildXPathes.Build(schema, ns, "//xsd:schema/xsd:element[@name='" + product + "']", substitutionProducts, _xsd_Skiping);
        }  


    }




    /// <summary>
    /// Renders one HTML page from a flat list of XPath items. Create lays out the head and the page
    /// frame, then HtmlDocsBuild fills the tree and the detail panels recursively.
    /// </summary>
    class HtmlDescription
    {
        /// <summary>
        /// Set by Create and read by CreateTreeNode, CreateContentNode and CreateEnumerationTable,
        /// so it holds the language of only one rendering at a time.
        /// </summary>
        private static string lang;

        /// <summary>
        /// The list must contain at least one item: element 0 becomes the tree root, and on an
        /// empty list the index access throws ArgumentOutOfRangeException. Any value of _lang other
        /// than "ru" picks the English strings from Constants.
        /// </summary>
        public static HtmlDocument Create(List<XPathFullInformationItem> xpathList, string _lang)
        {
            lang = _lang;

            string title = CYVANO.Converter.GenFormat.Html.Constants.TitleRepository(lang);
            HtmlDocument htmldoc = new HtmlDocument(title);
            // The stylesheet and script paths are relative, so the jstree folder has to sit beside
            // the saved HTML file.
            htmldoc.HeadRoot.Add(new XElement("link",
                                                new XAttribute("rel", "stylesheet"),
                                                new XAttribute("href", "jstree/themes/default/style.min.css")));

            htmldoc.HeadRoot.Add(new XElement("script", "",
                                                new XAttribute("src", "jstree/libs/jquery-2.1.1.min.js"),
                                                new XAttribute("type", "text/javascript")));

            htmldoc.HeadRoot.Add(new XElement("script", "",
                                                new XAttribute("src", "jstree/jstree.min.js"),
                                                new XAttribute("type", "text/javascript")));

            // Starts jsTree with its search plugin and runs a tree search from the filter box 250
            // ms after the last keystroke. Selecting a node hides the panel shown so far and shows
            // the panel whose inner div > b > a has a name equal to the node's href minus '#'.
            // This works only because CreateTag_a gives href and name the same sanitized value.
            htmldoc.HeadRoot.Add(new XElement("script", @"
					        $(function () {  
 
			                        $(""#jstree"").jstree({
								                        ""core"" : {
								                        ""animation"" : 0		
								                        },
								                        ""plugins"" : [ ""core"", ""search""]
						                        });
						            var to = false;
						            $('#filter').keyup(function () {
							                if(to) { clearTimeout(to); }
							                to = setTimeout(function () {
								                var v = $('#filter').val();
								                $('#jstree').jstree(true).search(v);
							                }, 250);
						            });

                                    $(""#jstree"").on(""select_node.jstree"", function (e, data) {
                                              // document.location = data.instance.get_node(data.node, true).children('a').attr('href');
                                                
                                                $('div.divshow').removeClass('divshow').addClass('divhide');                                       

                                                var href = data.instance.get_node(data.node, true).children('a').attr('href');
                                                var a_text = href.replace('#','');
                                                var selector = 'div.divhide:has(div b a[name='+ a_text +'])'
                                                $(selector).removeClass('divhide').addClass('divshow');
                                                
                                        });

 
					        });	
                                ",
                                                 new XAttribute("type", "text/javascript")));

            htmldoc.HeadRoot.Add(new XElement("style", Styles(), new XAttribute("type", "text/css")));

            var headerDescription = new XElement("div", title, new XAttribute("class", "headerdiv"));

            var filterDiv = new XElement("div");
            // The id "filter" is the element the inline script reads for its search text.
            var filter = new XElement("input", new XAttribute("id", "filter"),
                                new XAttribute("input", ""),
                                new XAttribute("value", ""),
                                new XAttribute("class", "margin"),
                                new XAttribute("placeholder", CYVANO.Converter.GenFormat.Html.Constants.Search(lang)));

            // The onclick handlers call jsTree close_all and open_all on the #jstree container.
            var collapseButton = new XElement("input", new XAttribute("type", "button"),
                                        new XAttribute("value", CYVANO.Converter.GenFormat.Html.Constants.CollapseAll(lang)),
                                        new XAttribute("onclick", "$('#jstree').jstree('close_all');"));
            var expandButton = new XElement("input", new XAttribute("type", "button"),
                                        new XAttribute("value", CYVANO.Converter.GenFormat.Html.Constants.ExpandAll(lang)),
                                        new XAttribute("onclick", "$('#jstree').jstree('open_all');"));

            filterDiv.Add(filter);
            filterDiv.Add(expandButton);
            filterDiv.Add(collapseButton);

            var detailsContainer = new XElement("div", new XAttribute("class", "container"));

            var left = new XElement("div", new XAttribute("class", "leftblock"));
            var contentsAndDetails = new XElement("div",
                                                            new XAttribute("class", "rightblock"),
                                                            CreateTag_a("", "name", "top"));
            var tblCont = new XElement("div",
                                             new XAttribute("id", "jstree"),
                                             new XAttribute("class", "treeblock"));
            // HtmlDocsBuild adds the top-level li items into this ul.
            var root = new XElement("ul");


            left.Add(filterDiv);
            left.Add(tblCont);
            tblCont.Add(root);

            detailsContainer.Add(headerDescription);
            detailsContainer.Add(left);
            detailsContainer.Add(contentsAndDetails);

            htmldoc.BodyRoot.Add(detailsContainer);

            // The root is taken out before the recursion so that child selection never matches it
            // again.
            XPathFullInformationItem parent = xpathList[0];
            xpathList.RemoveAt(0);

            HtmlDocsBuild(xpathList, root, contentsAndDetails, parent);
            return htmldoc;

        }

        /// <summary>
        /// Depth-first build: puts the parent's li into the current ul and appends its detail div
        /// to divContents, then pulls the parent's direct children out of the shared list and
        /// recurses into each one. When the parent has isAppInfoSkip set it gets no li and no
        /// panel. Its children then go straight into the same ul, which lifts them one level up.
        /// Detail divs therefore follow the tree's depth-first order.
        /// </summary>
        private static void HtmlDocsBuild(List<XPathFullInformationItem> xpathList,
                                           XElement prevElementTblCont,
                                           XElement divContents,
                                           XPathFullInformationItem parent)
        {
            // Stays null for a skipped parent, which tells the loop below to reuse the current ul
            // instead of nesting a new one.
            XElement allconnectedTblCont = null;

            if (!parent.isAppInfoSkip)
            {
                allconnectedTblCont = new XElement("li", CreateTreeNode(parent));
                prevElementTblCont.Add(allconnectedTblCont);
                divContents.Add(CreateContentNode(parent));
            }


            // Once the list is empty no children can be found.
            if (xpathList.Count == 0)
                return;

            // Children are removed from the shared list here, so each item is placed in the tree
            // only once.
            var xpaths = XPathInfoSelectChild(xpathList, parent);

            if (xpaths.Count != 0)
            {
                var subList = prevElementTblCont;
                foreach (XPathFullInformationItem xpath in xpaths)
                {
                    // Each child gets its own new ul under the parent's li. A parent with three
                    // children therefore holds three sibling ul elements of one li each.
                    if ((allconnectedTblCont != null) & !parent.isAppInfoSkip)
                    {
                        subList = new XElement("ul");
                        allconnectedTblCont.Add(subList);
                    }
                    HtmlDocsBuild(xpathList, subList, divContents, xpath);
                }
            }
            else
            {
                // A leaf with no children can leave its ul empty when the leaf itself was skipped.
                // That empty ul is taken out of the tree here.
                if (prevElementTblCont.IsEmpty)
                    prevElementTblCont.Remove();
            }
        }



        /// <summary>
        /// The tree label appends " @ id" only for positive ids, which SelectEndedElementXPath
        /// gives to numbered end elements. For example, title "Amount" with id 7 shows "Amount @
        /// 7", and id -1 shows just "Amount". The href is "#" plus the XSD path, sanitized by
        /// CreateTag_a.
        /// </summary>
        private static XElement CreateTreeNode(XPathFullInformationItem info)
        {
            if (info.id > 0)
            {
                return CreateTag_a(info.title.GetDoc(lang) + " @ " + info.id, "href", "#" + info.xpathXsd);
            }
            else
                return CreateTag_a(info.title.GetDoc(lang), "href", "#" + info.xpathXsd);
        }

        /// <summary>
        /// The panel starts with class "divhide", and the inline script swaps it to "divshow" on
        /// selection. The script's selector expects the div &gt; b &gt; a nesting with the anchor's
        /// name attribute, so changing this structure breaks navigation. The enumeration table is
        /// null when there are no enumerations, and LINQ to XML skips null content.
        /// </summary>
        private static XElement CreateContentNode(XPathFullInformationItem info)
        {
            return new XElement("div",
                                new XAttribute("class", "divhide"),
                                new XElement("div", new XElement("b", CreateTag_a(info.title.GetDoc(lang), "name", info.xpathXsd))),
                                new XElement("p", info.spec.GetDoc(lang)),
                                 CreateEnumerationTable(info),
                                new XElement("div", new XAttribute("class", "divdev"),
                                    new XElement("i", CYVANO.Converter.GenFormat.Html.Constants.DevelopersInfo(lang)),
                                    new XElement("p", "minOccurs: " + info.minOccurs),
                                    new XElement("p", "maxOccurs: " + info.maxOccurs),
                                    new XElement("p", "XPath (xml): " + info.xpathXml),
                                    new XElement("p", "XPath (xsd): " + info.xpathXsd))
                                );
        }


        /// <summary>
        /// Returns null when enumsList is null. A non-null list, even an empty one, yields a table
        /// with just the header row. The header texts are fixed strings and are not chosen by lang.
        /// </summary>
        private static XElement CreateEnumerationTable(XPathFullInformationItem info)
        {
            if (info.enumsList == null)
                return null;

            var tblDiv = new XElement("div", new XAttribute("class", "enumtable"));
            var tbl = new XElement("table");


            tbl.Add(new XElement("tr", new XElement("th", "Значение"), new XElement("th", "Описание")));

            foreach (EnumerationItem doc in info.enumsList)
            {
                var row = new XElement("tr");
                row.Add(new XElement("td", new XAttribute("class", "enumtd"), doc.value));
                row.Add(new XElement("td", doc.title.GetDoc(lang)));
                tbl.Add(row);
            }

            tblDiv.Add(tbl);
            return tblDiv;
        }


        /// <summary>
        /// Makes anchor values from XPaths. ':', '[', ']' and '/' each become '_', ".model" becomes
        /// "_model", and then a single pass turns "__" into "_". For example, "#a:b/c[1]" becomes
        /// "#a_b_c_1_". A run of three underscores shrinks only to two, because Replace does not
        /// rescan its own output. The '#' is left alone, so an href differs from the matching name
        /// only by its leading '#'.
        /// </summary>
        private static XElement CreateTag_a(string nodeValue, string attr_name, string attr_value)
        {
            return new XElement("a", nodeValue, new XAttribute(attr_name, attr_value.Replace(":", "_")
                                                                                     .Replace("[", "_")
                                                                                     .Replace("]", "_")
                                                                                     .Replace("/", "_")
                                                                                     .Replace(".model", "_model")
                                                                                     .Replace("__", "_")));
        }

        /// <summary>
        /// A direct child is an item whose XSD path starts with the parent's path plus "/" and
        /// whose XSD depth is exactly one more. For a parent "a/b" with depth 2, "a/b/c" at depth 3
        /// is picked, while "a/b/c/d" at depth 4 waits for the recursion. Matches keep list order
        /// and are removed from xpathList before being returned.
        /// </summary>
        private static List<XPathFullInformationItem> XPathInfoSelectChild(List<XPathFullInformationItem> xpathList, XPathFullInformationItem xpath)
        {
            var childs = xpathList.Where(xp => xp.xpathXsd.StartsWith(xpath.xpathXsd + "/") & xp.xsdPathLen == xpath.xsdPathLen + 1).ToList();
            foreach (XPathFullInformationItem child in childs)
            {
                xpathList.Remove(child);
            }

            return childs;
        }

        /// <summary>
        /// Page CSS. The leftblock and rightblock classes split the page into tree and details. The
        /// divhide and divshow classes are the ones the inline script toggles.
        /// </summary>
        private static string Styles()
        {
            return
                @"         
                            
                         html, body {height:100%; width:100%;  margin: 0; padding: 0;  }   
                            
                           .headerdiv{
                                font-size: 18px; 
                                font-weight: bolder;
                                border-bottom: 2px solid black;  
                                padding: 3px;                          
                            }

                           .container {   
                            font-size: 14px;                         
                            //display:table;
                            }

                            .margin{
                                margin-top: 10px;
                                margin-left: 10px;
                            }

                            .leftblock {
                                border-right: 2px solid black;
                                position: absolute; left: 0; top: 5; width: 40%; 
                                height:100%;
                            }
                            
                            
                            .treeblock {    
                                position: absolute; left: 0; top: 5; width: 98%; 
                                margin-right: 10px;
                                margin-left: 10px;
                                
                                overflow: auto;  
                                word-break: break-all;                                                                                
                             
                                height: 93%;
                                                      
                           }

                            .rightblock {          
                                position: absolute; right: 0; top: 15; width: 58%;                                                                              
                                margin: 10px;  
                                word-break: break-all;
                                height:100%;
                           }

                            .divhide
                            {
                                display: none;
                                position: absolute;
                            }

                            .divshow
                            {
                                height:100%;
                                padding: 5px;
                                border: 2px solid black;
                            }

                           
                            .divdev{
                                margin-top: 5px;
                                margin-left: 8px;
                                border-top: 1px solid black;
                            }

                            

                            .enumtable{
                                //cellspacing: 0;
                                font-size: 11px;
                                //border-bottom: 1px solid black;    
                                max-height: 30%;
                                overflow: auto;                              
                            }

                            .enumtd{
                                //width: 30%; 
                                font-weight: bold;
                            }

                ";
        }

    }
}
