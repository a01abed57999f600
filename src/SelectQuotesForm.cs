/*
 * Builds a fixed-size dialog that lists every quote from each provider the QuotesProviderManager
 * reports once Register has run. Choosing a quote previews its picture and author line and enables
 * OK. The Content property turns the selected quote into one HTML paragraph: the quote text linked
 * to its URL, an author line, and an optional image. The static helpers Years, Join, Link and
 * Attribute build both the plain label text and the HTML.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace QuotesPlugin
{
    /// <summary>
    /// Lists the quotes of every registered provider; OK hands the selected one on as HTML.
    /// </summary>
    public class SelectQuotesForm : Form
    {
        private ListBox m_quotesList = new ListBox();
        private PictureBox m_picture = new PictureBox();
        private Label m_authorLabel = new Label();
        private Button m_okButton = new Button();
        private Button m_cancelButton = new Button();

        public SelectQuotesForm()
        {
            this.Text = "Quotes";
            this.ClientSize = new Size(560, 330);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            m_quotesList.SetBounds(10, 10, 540, 190);
            m_quotesList.HorizontalScrollbar = true;
            m_quotesList.SelectedIndexChanged += new EventHandler(this.QuotesList_SelectedIndexChanged);
            m_picture.SetBounds(10, 210, 80, 80);
            m_picture.SizeMode = PictureBoxSizeMode.Zoom;
            m_authorLabel.SetBounds(100, 210, 450, 80);
            m_okButton.SetBounds(390, 295, 75, 25);
            m_okButton.Text = "OK";
            m_okButton.DialogResult = DialogResult.OK;
            // OK starts disabled, and only the selection handler turns it on once a quote is
            // chosen.
            m_okButton.Enabled = false;
            m_cancelButton.SetBounds(475, 295, 75, 25);
            m_cancelButton.Text = "Cancel";
            m_cancelButton.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { m_quotesList, m_picture, m_authorLabel, m_okButton, m_cancelButton });
            // Enter clicks OK and Escape clicks Cancel, and each button's DialogResult closes the
            // modally shown dialog with that result.
            this.AcceptButton = m_okButton;
            this.CancelButton = m_cancelButton;

            // Register runs before QuotesProviders is read; each quote at index 0 through
            // QuotesCount-1 is added as the entry object itself, so the list shows its ToString
            // text.
            QuotesProviderManager manager = new QuotesProviderManager();
            manager.Register();
            foreach (IQuotesProvider provider in manager.QuotesProviders)
            {
                for (int i = 0; i < provider.QuotesCount; i++)
                    m_quotesList.Items.Add(provider.GetQuote(i));
            }
        }

        /// <summary>
        /// The selected quote as HTML for the post; empty while none is selected.
        /// </summary>
        public string Content
        {
            get
            {
                // The as cast gives null both when nothing is selected and when the item is not an
                // IQuotesEntry.
                IQuotesEntry quote = m_quotesList.SelectedItem as IQuotesEntry;
                if (quote == null)
                    return "";
                string html = "<p>" + Link(quote.QuoteUrl, quote.QuoteText);
                // Years and the description are encoded here because Join does not encode, while
                // Link already does.
                string author = Join(Link(quote.AuthorUrl, quote.Author), WebUtility.HtmlEncode(Years(quote)),
                    WebUtility.HtmlEncode(quote.AuthorDescription));
                // With no author, years or description, Join returns "" and the line break is left
                // out.
                if (author != "")
                    html += "<br />" + author;
                // Attribute drops empty values, so a width of "20" with no height writes only
                // width="20".
                if (!string.IsNullOrEmpty(quote.ImageUrl))
                    html += "<br /><img" + Attribute("src", quote.ImageUrl) + Attribute("width", quote.ImageWidth)
                        + Attribute("height", quote.ImageHeight) + " />";
                return html + "</p>";
            }
        }

        private void QuotesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            IQuotesEntry quote = m_quotesList.SelectedItem as IQuotesEntry;
            m_okButton.Enabled = quote != null;
            // The label shows the raw text, unencoded, because it is not HTML.
            m_picture.Image = quote == null ? null : quote.QuoteImage;
            m_authorLabel.Text = quote == null ? "" : Join(quote.Author, Years(quote), quote.AuthorDescription);
        }

        private static string Years(IQuotesEntry quote)
        {
            // If only one year is present the dash is kept, so AuthorTo "1790" alone gives
            // "–1790".
            if (string.IsNullOrEmpty(quote.AuthorFrom) && string.IsNullOrEmpty(quote.AuthorTo))
                return "";
            return quote.AuthorFrom + "–" + quote.AuthorTo;
        }

        /// <summary>
        /// The non-empty parts, separated by commas.
        /// </summary>
        private static string Join(params string[] parts)
        {
            // Null and empty parts are filtered out first, so Join("A", "", "C") gives "A, C" with
            // no doubled comma.
            return string.Join(", ", Array.FindAll(parts, delegate(string part) { return !string.IsNullOrEmpty(part); }));
        }

        /// <summary>
        /// The encoded text, linked to url when both are given.
        /// </summary>
        private static string Link(string url, string text)
        {
            // A missing URL or text gives plain encoded text and no anchor.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(text))
                return WebUtility.HtmlEncode(text);
            return "<a" + Attribute("href", url) + ">" + WebUtility.HtmlEncode(text) + "</a>";
        }

        private static string Attribute(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            // Encoding the value turns quote characters into entities, so they cannot end the
            // attribute early.
            return " " + name + "=\"" + WebUtility.HtmlEncode(value) + "\"";
        }
    }
}
