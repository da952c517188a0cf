using System.IO;
using XMLTOOLS;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LanguageManager reports its errors with WPF message boxes, which don't load under Mono:
    /// the language file is read here through the XPath reader and the expressions LanguageManager uses.
    /// </summary>
    public class LanguageFileTests
    {
        [Fact]
        public void XPathReaderAnswersTheLanguageFileQueries()
        {
            string file = Path.Combine(Path.GetTempPath(), "lang-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file,
                "<Strings><AvailableCultures>" +
                "<Culture Value='de-DE' Name='Deutsch' Enabled='True'/>" +
                "<Culture Value='en-US' Name='English' Enabled='False'/>" +
                "</AvailableCultures><Strings>" +
                "<String id='OK'><Value culture='de-DE'>Gut</Value><Value culture='en-US'>Fine</Value></String>" +
                "<String id='NO'><Value culture='de-DE'>Nein</Value></String>" +
                "</Strings></Strings>");
            var parser = new XpathXmlParser(file);
            Assert.Equal(new[] { "de-DE", "en-US" }, parser.GetNodeValuesByPath("/Strings/AvailableCultures/Culture/@Value"));
            Assert.Equal(new[] { "True", "False" }, parser.GetNodeValuesByPath("/Strings/AvailableCultures/Culture/@Enabled"));
            Assert.Equal(new[] { "OK", "NO" }, parser.GetNodeValuesByPath("/Strings/Strings/String/@id"));
            Assert.Equal(new[] { "Fine" }, parser.GetNodeValuesByPath("/Strings/Strings/String[@id='OK']/Value[@culture='en-US']"));
            Assert.Empty(parser.GetNodeValuesByPath("/Strings/Strings/String[@id='NO']/Value[@culture='en-US']"));
            Assert.Null(parser.GetNodeValuesByPath(""));
        }
    }
}
