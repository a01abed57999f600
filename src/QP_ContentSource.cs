/*
 * Registers an insertable content source with the Writer plugin API. The source opens a quote
 * selection dialog and appends the chosen content to the post.
 */
using WindowsLive.Writer.Api;
using System.Windows.Forms;

namespace QuotesPlugin
{
    [WriterPluginAttribute("F28442AD-8AF6-46ac-834A-3A5A72E807CE",
        Plugin.PluginName,
        PublisherUrl = Plugin.PublisherUrl,
        ImagePath ="icon.gif",
        Description =Plugin.PluginDescription)]
    [InsertableContentSource("Quotes")]
    public class QP_ContentSource:ContentSource
    {
        public override DialogResult CreateContent(IWin32Window dialogOwner, ref string content)
        {
            DialogResult ret = DialogResult.Cancel;
            // When content is null, no dialog is shown and Cancel is returned. On OK, the form's
            // Content is appended, so whatever content already held is kept in front of it.
            if (content != null)
            {
                SelectQuotesForm form = new SelectQuotesForm();
                form.StartPosition = FormStartPosition.CenterParent;
                ret = form.ShowDialog(dialogOwner);
                if (ret == DialogResult.OK)
                    content += form.Content;
                // The form's Content has already been read by this point, so disposing the dialog
                // here loses nothing the caller needs.
                form.Dispose();
            }

            return ret;
        }
    }
}
