/*
 * Checks that Quotes4AllProvider exposes the quotes from the quotes4all.net feed, and checks the
 * response parser's rules directly. The assembly attribute makes this assembly's test collections
 * run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QuotesPlugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuotesPlugin.Tests
{
    /// <summary>
    /// The feed job through the quotes4all.net stand-in, and the parser's rules.
    /// </summary>
    public class ProviderTests
    {
        [Fact]
        public void ProviderListsTheQuotesSent()
        {
            Quotes4AllProvider provider = new Quotes4AllProvider();
            // Four quotes are sent, so indexes 0 to 3 are valid, and -1 and 4 throw.
            Assert.Equal(4, provider.QuotesCount);
            IQuotesEntry quote = provider.GetQuote(0);
            Assert.Equal("Well done is better than well said.", quote.QuoteText);
            Assert.Equal("Benjamin Franklin", quote.Author);
            // Years and image sizes come back as strings, such as "1790" and "24".
            Assert.Equal("1790", quote.AuthorTo);
            Assert.Equal("http://quotes4all.net/images/franklin.gif", quote.ImageUrl);
            Assert.Equal("24", quote.ImageHeight);
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetQuote(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetQuote(4));
        }

        [Fact]
        public void QuoteImageIsNullUnlessThePictureIsServed()
        {
            Quotes4AllProvider provider = new Quotes4AllProvider();
            Assert.NotNull(provider.GetQuote(0).QuoteImage);
            Assert.Null(provider.GetQuote(2).QuoteImage);
            Assert.Null(provider.GetQuote(3).QuoteImage);
            // An ImageUrl that serves no picture gives a null QuoteImage instead of an exception.
            Assert.Null(new Quotes4AllEntry { ImageUrl = "http://quotes4all.net/xml/quotes..xml" }.QuoteImage);
        }

        [Fact]
        public void ParseRules()
        {
            // The feed uses a prefixed namespace, a comment and whitespace, and the parser still
            // finds the one quote in it.
            IList<Quotes4AllEntry> entries = Parse("<q:quotes xmlns:q='urn:q'>\n <!-- one -->\n <q:quote url='u'>"
                + "<q:Author name='A'/><q:Image url='i'/><q:Text>\n T \n</q:Text></q:quote>\n</q:quotes>");
            Assert.Single(entries);
            Assert.Equal("u", entries[0].QuoteUrl);
            Assert.Equal("A", entries[0].Author);
            // Missing attributes read as "", not null, and the quote text is trimmed of its
            // surrounding newlines and spaces.
            Assert.Equal("", entries[0].AuthorFrom);
            Assert.Equal("i", entries[0].ImageUrl);
            Assert.Equal("", entries[0].ImageWidth);
            Assert.Equal("T", entries[0].QuoteText);
            // Unclosed elements make parsing throw an XmlException.
            Assert.Throws<System.Xml.XmlException>(() => Parse("<quotes><quote>"));
        }

        private static IList<Quotes4AllEntry> Parse(string xml)
        {
            return new Quotes4AllResponse(new MemoryStream(Encoding.UTF8.GetBytes(xml))).Parse();
        }
    }
}
