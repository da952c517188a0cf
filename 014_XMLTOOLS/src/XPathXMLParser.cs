/*
 * Loads an XML file into a read-only XPath document and returns the string values of the nodes an
 * XPath expression selects, so the constructor needs a non-empty file name before any query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;


namespace XMLTOOLS
{
    public class XpathXmlParser
    {
        private XPathDocument doc;
        private XPathNavigator NodeNavigator;

        public XpathXmlParser(string filename)
        {
            if (!string.IsNullOrEmpty(filename))
            {
                var settings = new XmlReaderSettings();
                // With no resolver, external resources the file refers to are not fetched, while
                // an inline DTD is still parsed.
                settings.XmlResolver = null;
                settings.DtdProcessing = DtdProcessing.Parse;

                var ReadXML = XmlReader.Create(filename, settings);                
                ReadXML.ReadInnerXml();
                                
                doc = new XPathDocument(ReadXML);               
                NodeNavigator = doc.CreateNavigator();
            }
        }

        public List<string> GetNodeValuesByPath(string xpath)
        {
            // A null or empty xpath returns null, and no match gives an empty list; //item over
            // <a><item>x</item><item>y</item></a> yields x, y.
            List<string> NodeList = null;
            if (!string.IsNullOrEmpty(xpath))
            {
                XPathExpression expr = NodeNavigator.Compile(xpath);
                if (expr != null)
                {
                    var element_path = NodeNavigator.Select(expr); if (element_path != null)
                    {
                        NodeList = element_path
                            .Cast<XPathNavigator>()
                            .Select(Node => Node.Value)
                            .ToList();
                    }
                }
            }
            return NodeList;
        }
    }
}
