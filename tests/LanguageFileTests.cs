/*
 * Exercises the language file in two ways: through the language manager, which loads the culture
 * list and then the strings of the current language, and through the XPath reader's raw queries.
 * Each test writes its own XML file to the temp folder under a random name, so the tests don't
 * share a file. The file's root Strings element holds AvailableCultures and a nested Strings list,
 * and each String entry has one Value per culture.
 */
using System.IO;
using XMLTOOLS;
using Xunit;

namespace Tests
{
    public class LanguageFileTests
    {
        [Fact]
        public void LanguageManagerAnswersStringsOfTheCurrentCulture()
        {
            string file = Path.Combine(Path.GetTempPath(), "lang-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file,
                "<Strings><AvailableCultures>" +
                "<Culture Value='de-DE' Name='Deutsch' Enabled='True'/>" +
                "<Culture Value='en-US' Name='English' Enabled='True'/>" +
                "</AvailableCultures><Strings>" +
                "<String id='OK'><Value culture='de-DE'>Gut</Value><Value culture='en-US'>Fine</Value></String>" +
                "<String id='NO'><Value culture='de-DE'>Nein</Value><Value culture='en-US'>No</Value></String>" +
                "</Strings></Strings>");
            var manager = LANGMNGR.LanguageManager.Instance;
            // LoadLanguageFile answers 0 for a readable file and -1 for an empty path, as the last
            // assert shows.
            Assert.Equal(0, manager.LoadLanguageFile(file));
            Assert.Contains(manager.AvailableLanguages, l => l.Name == "English");

            manager.CurrentLanguage = new LANGMNGR.Language("de-DE", "Deutsch");
            // LoadStrings follows each change of CurrentLanguage, so the lookups below read the
            // strings of the culture just set.
            manager.LoadStrings();
            Assert.Equal("Gut", manager.GetStringById("OK"));
            Assert.Equal("Nein", manager.GetStringById("NO"));

            manager.CurrentLanguage = new LANGMNGR.Language("en-US", "English");
            manager.LoadStrings();
            Assert.Equal("No", manager.GetStringById("NO"));
            // An id that is absent from the file yields the text "-???-" rather than null or an
            // exception.
            Assert.Equal("-???-", manager.GetStringById("MISSING"));
            Assert.Equal(-1, manager.LoadLanguageFile(""));
        }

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
            // A path that ends on an attribute yields the attribute's values in document order.
            Assert.Equal(new[] { "de-DE", "en-US" }, parser.GetNodeValuesByPath("/Strings/AvailableCultures/Culture/@Value"));
            // Enabled comes back as its raw text and is not parsed as a bool.
            Assert.Equal(new[] { "True", "False" }, parser.GetNodeValuesByPath("/Strings/AvailableCultures/Culture/@Enabled"));
            Assert.Equal(new[] { "OK", "NO" }, parser.GetNodeValuesByPath("/Strings/Strings/String/@id"));
            // A path that ends on an element yields the element's text, here filtered by both the
            // id and the culture.
            Assert.Equal(new[] { "Fine" }, parser.GetNodeValuesByPath("/Strings/Strings/String[@id='OK']/Value[@culture='en-US']"));
            // A query that matches no node gives an empty result, while an empty path gives null,
            // so callers must tell the two apart.
            Assert.Empty(parser.GetNodeValuesByPath("/Strings/Strings/String[@id='NO']/Value[@culture='en-US']"));
            Assert.Null(parser.GetNodeValuesByPath(""));
        }
    }
}
