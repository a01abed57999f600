/*
 * Downloads a remote XML quotes feed, turns it into entry objects and serves them by index.
 * Registering with the manager builds a provider, and its constructor refetches the feed only when
 * the previous fetch attempt is at least 15 minutes old. The parsed entries go into one list
 * shared by every provider instance. The response class walks the XML, filling each entry's
 * author, image and text fields from child elements. Each entry downloads its image lazily on
 * first access and keeps it once the download succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WindowsLive.Writer.Api;
using System.Xml;

namespace QuotesPlugin
{
    class QuotesProviderManager
    {
        /// <summary>
        /// Each call constructs a new provider, which may trigger a network fetch. Calling it twice
        /// adds two providers that read the same shared quote list.
        /// </summary>
        public void Register()
        {
            this.providers.Add(new Quotes4AllProvider());
        }

        private IList<IQuotesProvider> providers = new List<IQuotesProvider>();
        public IList<IQuotesProvider> QuotesProviders
        {
            get { return this.providers; }
        }

    }

    /// <summary>
    /// From http://quotes4all.net
    /// </summary>
    public class Quotes4AllEntry: IQuotesEntry
    {
        private string m_imageType = "";
        /// <summary>
        /// Date and Time hold the raw attribute strings and stay null when the attribute is
        /// missing, while author and image fields default to empty strings instead.
        /// </summary>
        public string Date;
        public string Time;
        private string m_quoteUrl;
        private string m_author;
        private string m_authorFrom;
        private string m_authorTo;
        private string m_authorDescription;
        private string m_authorUrl;
        private string m_imageUrl;
        private string m_imageWidth;
        private string m_imageHeight;
        private string m_imageSize = "";
        private System.Drawing.Image m_cachedImage;
        private string m_quoteText;

        public Quotes4AllEntry()
        {

        }

        public string QuoteUrl
        {
            get { return m_quoteUrl; }
            set { m_quoteUrl = value; }
        }

        public string Author
        {
            get { return m_author; }
            set { m_author = value; }
        }

        public string AuthorFrom
        {
            get { return m_authorFrom; }
            set { m_authorFrom = value; }
        }

        public string AuthorTo
        {
            get { return m_authorTo; }
            set { m_authorTo = value; }
        }

        public string AuthorDescription
        {
            get { return m_authorDescription; }
            set { m_authorDescription = value; }
        }

        public string AuthorUrl
        {
            get { return m_authorUrl; }
            set { m_authorUrl = value; }
        }

        public string ImageUrl
        {
            get { return m_imageUrl; }
            set { m_imageUrl = value; }
        }

        public string ImageType
        {
            get { return m_imageType; }
        }

        public string ImageWidth
        {
            get { return m_imageWidth; }
            set { m_imageWidth = value; }
        }

        public string ImageHeight
        {
            get { return m_imageHeight; }
            set { m_imageHeight = value; }
        }

        public string ImageSize
        {
            get { return m_imageSize; }
        }

        public string QuoteText
        {
            get { return m_quoteText; }
            set { m_quoteText = value; }
        }
        /// <summary>
        /// Yields the trimmed quote text, or null when the entry had no Text element.
        /// </summary>
        public override string ToString()
        {
            return this.QuoteText;
        }

        /// <summary>
        /// With no image URL this returns null without making a request. Otherwise it downloads and
        /// decodes the image on first access and caches it. Any failure yields null, and because
        /// the cache stays null, the next access tries the download again.
        /// </summary>
        public System.Drawing.Image QuoteImage
        {
            get {
                if (!string.IsNullOrEmpty(this.ImageUrl) && m_cachedImage == null)
                {
                    try
                    {
                        PluginHttpRequest request = new PluginHttpRequest(m_imageUrl);
                        Stream stream = request.GetResponse();
                        m_cachedImage = System.Drawing.Image.FromStream(stream);
                    }
                    catch (Exception)
                    {
                        m_cachedImage = null;
                    }
                }
                return m_cachedImage; }
        }
    }

    /// <summary>
    /// Wraps one response stream; the caller owns the stream and disposes it after Parse returns.
    /// </summary>
    class Quotes4AllResponse
    {
        private Stream xmlStream;
        private int entriesCount;
        private List<Quotes4AllEntry> entries = new List<Quotes4AllEntry>();

        public Quotes4AllResponse(Stream stream)
        {
            this.xmlStream = stream;
        }

        public IList<Quotes4AllEntry> Parse()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the document are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(this.xmlStream);
                XmlElement root = doc.DocumentElement;
                // A non-numeric entries attribute makes Convert.ToInt32 throw a FormatException,
                // which passes out of Parse uncaught.
                if (root.HasAttribute("entries"))
                {
                    this.entriesCount = Convert.ToInt32(root.GetAttribute("entries"));
                }
                // Every element directly under the root becomes one entry, even if it has no
                // recognised children; text, comment and whitespace nodes are skipped.
                foreach (XmlNode node in root.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                        continue;
                    Quotes4AllEntry qEntry = new Quotes4AllEntry();
                    if (element.HasAttribute("date"))
                        qEntry.Date = element.GetAttribute("date");
                    if (element.HasAttribute("time"))
                        qEntry.Time = element.GetAttribute("time");
                    if (element.HasAttribute("url"))
                        qEntry.QuoteUrl = element.GetAttribute("url");

                    // Children are matched by local name, so namespace prefixes don't matter, and
                    // unknown children are ignored. If an Author or Image element repeats, the
                    // last one overwrites the earlier values.
                    foreach (XmlNode child in element.ChildNodes)
                    {
                        if (child.LocalName == "Author")
                        {
                            qEntry.Author = getAttribute(child, "name");
                            qEntry.AuthorFrom = getAttribute(child, "from");
                            qEntry.AuthorTo = getAttribute(child, "to");
                            qEntry.AuthorDescription = getAttribute(child, "description");
                            qEntry.AuthorUrl = getAttribute(child, "url");
                        }
                        else if (child.LocalName == "Image")
                        {
                            qEntry.ImageUrl = getAttribute(child, "url");
                            qEntry.ImageHeight = getAttribute(child, "height");
                            qEntry.ImageWidth = getAttribute(child, "width");
                        }
                        else if (child.LocalName == "Text")
                        {
                            qEntry.QuoteText = child.InnerText.Trim();
                        }
                    }
                    this.entries.Add(qEntry);
                }
            }
            catch (XmlException)
            {
                throw;
            }

            return entries;
        }

        /// <summary>
        /// Returns an empty string rather than null when the node is not an element or lacks the
        /// attribute. As a result, the author and image properties set through it are never null
        /// after parsing.
        /// </summary>
        private string getAttribute(XmlNode node, string attrName)
        {
            XmlElement elem = node as XmlElement;
            if (elem != null && elem.HasAttribute(attrName))
                return elem.Attributes[attrName].Value;
            return "";
        }

    }
    class Quotes4AllProvider: IQuotesProvider
    {
        private string requestUrl = "http://quotes4all.net/xml/quotes..xml?language=en&interval=1d&entries=10&encoding=UTF-8&imagesearchorder=author,%20default&dateformat=MM%2Fdd%2Fyyyy&timeformat=hh:mm%20a";
        /// <summary>
        /// These are static, so all provider instances share one quote list and one fetch
        /// timestamp.
        /// </summary>
        private static List<IQuotesEntry> m_quotes = new List<IQuotesEntry>();
        /// <summary>
        /// MinValue makes the first LoadFromCache in the process always fetch, since the gap from
        /// it exceeds 15 minutes.
        /// </summary>
        private static DateTime m_cachedTime = DateTime.MinValue;

        public Quotes4AllProvider()
        {
            LoadFromCache();
        }

        /// <summary>
        /// Valid indexes run from 0 to QuotesCount - 1; when the list is empty, every index throws.
        /// </summary>
        public IQuotesEntry GetQuote(int index)
        {
            if (index < 0 || index >= this.QuotesCount)
                throw new ArgumentOutOfRangeException("index");

            return m_quotes[index];
        }

        public int QuotesCount
        {
            get { return m_quotes.Count; }
        }

        private void LoadFromCache()
        {
            // Example: after a fetch at minute 0, a provider built at minute 10 reuses the list,
            // and one built at minute 16 fetches again.
            TimeSpan delta = DateTime.Now - m_cachedTime;
            if (delta >= new TimeSpan(0, 15, 0))
            {
                // The timestamp is set before fetching. A failed fetch therefore still starts a
                // new 15-minute window with no retry, and its exception escapes the constructor.
                m_cachedTime = DateTime.Now;
                FetchAll();
            }
        }

        private void FetchAll()
        {
            PluginHttpRequest request = new PluginHttpRequest(requestUrl);
            IList<Quotes4AllEntry> entries;
            // The using block disposes the response stream even when parsing throws.
            using (Stream stream = request.GetResponse(15000))
            {
                Quotes4AllResponse quoteResponse = new Quotes4AllResponse(stream);
                entries = quoteResponse.Parse();
            }
            // The cache is cleared only after parsing, so an exception from the request or a
            // failed parse leaves old quotes in place.
            m_quotes.Clear();
            foreach (Quotes4AllEntry q in entries)
            {
                m_quotes.Add(q);
            }
        }
    }

    /// <summary>
    /// Read-only view of one parsed quote; Quotes4AllEntry implements it and adds setters used
    /// while parsing.
    /// </summary>
    public interface IQuotesEntry
    {
        System.Drawing.Image QuoteImage { get;}
        string ImageUrl { get;}
        string ImageWidth { get;}
        string ImageHeight { get;}
        string QuoteText { get;}
        string QuoteUrl { get;}
        string Author { get;}
        string AuthorUrl { get;}
        string AuthorFrom { get;}
        string AuthorTo { get;}
        string AuthorDescription { get;}
    }

    /// <summary>
    /// Callers read quotes by index, from 0 to QuotesCount - 1.
    /// </summary>
    public interface IQuotesProvider
    {
        IQuotesEntry GetQuote(int idx);
        int QuotesCount { get;}
    }


}
