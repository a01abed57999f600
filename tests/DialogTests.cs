/*
 * Calls QP_ContentSource.CreateContent the way Writer does. The call blocks inside the dialog's
 * modal loop, so Drive starts a timer beforehand, and that timer acts on the open dialog from
 * within the loop. The tests check that OK appends the chosen quote, that Cancel or null content
 * leaves the content unchanged, and that the plug-in's icon loads.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using QuotesPlugin;
using WindowsLive.Writer.Api;
using Xunit;

namespace QuotesPlugin.Tests
{
    /// <summary>
    /// QP_ContentSource as Writer calls it, with the dialog driven by a timer.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void OkAppendsTheChosenQuote()
        {
            // It starts true, so the later assertion shows that the callback ran and saw OK
            // disabled.
            bool enabledBefore = true;
            Drive(delegate(SelectQuotesForm dialog)
            {
                Button ok = (Button)dialog.AcceptButton;
                enabledBefore = ok.Enabled;
                // Selecting first lets the selection handler enable OK before the click.
                dialog.Controls.OfType<ListBox>().Single().SelectedIndex = 0;
                ok.PerformClick();
            });
            string content = "<p>Post</p>";
            Assert.Equal(DialogResult.OK, new QP_ContentSource().CreateContent(null, ref content));
            Assert.False(enabledBefore);
            // The old content comes first, showing that the quote is appended rather than
            // replacing the post.
            Assert.StartsWith("<p>Post</p><p><a href=\"http://quotes4all.net/quote/1\">Well done is better than well said.</a>", content);
            // Decoding is needed because the years and description are HTML-encoded in the
            // content.
            Assert.Contains("<a href=\"http://quotes4all.net/author/franklin\">Benjamin Franklin</a>, 1706–1790, American statesman", WebUtility.HtmlDecode(content));
            Assert.Contains("<img src=\"http://quotes4all.net/images/franklin.gif\" width=\"20\" height=\"24\" />", content);
        }

        [Fact]
        public void CancelAndNullContentLeaveTheContent()
        {
            Drive(delegate(SelectQuotesForm dialog) { dialog.CancelButton.PerformClick(); });
            string content = "<p>Post</p>";
            Assert.Equal(DialogResult.Cancel, new QP_ContentSource().CreateContent(null, ref content));
            Assert.Equal("<p>Post</p>", content);

            bool opened = false;
            // With null content no dialog should open, so the timer never stops on its own and is
            // kept here to be disposed.
            Timer timer = Drive(delegate(SelectQuotesForm dialog) { opened = true; dialog.Close(); });
            content = null;
            Assert.Equal(DialogResult.Cancel, new QP_ContentSource().CreateContent(null, ref content));
            timer.Dispose();
            Assert.False(opened);
            Assert.Null(content);
        }

        [Fact]
        public void IconLoadsFromThePluginAssembly()
        {
            WriterPluginAttribute plugin = (WriterPluginAttribute)Attribute.GetCustomAttribute(typeof(QP_ContentSource), typeof(WriterPluginAttribute));
            using (Image icon = Image.FromStream(typeof(QP_ContentSource).Assembly.GetManifestResourceStream(typeof(QP_ContentSource), plugin.ImagePath)))
            {
                Assert.Equal(new Size(20, 18), icon.Size);
            }
        }

        /// <summary>
        /// Hands the open SelectQuotesForm to act once a timer finds it.
        /// </summary>
        private static Timer Drive(Action<SelectQuotesForm> act)
        {
            // A Windows Forms timer ticks on the UI thread, so the modal loop dispatches it and it
            // polls Application.OpenForms every 50 ms.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                SelectQuotesForm dialog = Application.OpenForms.OfType<SelectQuotesForm>().FirstOrDefault();
                if (dialog != null)
                {
                    // The timer stops before act runs, so act runs only once even if act pumps
                    // messages.
                    timer.Stop();
                    act(dialog);
                }
            };
            timer.Start();
            return timer;
        }
    }
}
