// Stand-in for Windows Live Writer, which cannot be had here: it does the host's part and no more.
// It loads QuotesPlugin.dll from its own folder, lists each insertable ContentSource in its Insert
// menu, and lets the chosen one add to the post's HTML in the text box.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WindowsLive.Writer.Api;

namespace WriterHost
{
    /// <summary>
    /// The post's HTML and an Insert menu of the plug-in's content sources.
    /// </summary>
    public class HostForm : Form
    {
        private TextBox m_post = new TextBox();

        public HostForm()
        {
            this.Text = "Writer host";
            this.ClientSize = new Size(600, 400);
            m_post.Multiline = true;
            m_post.ScrollBars = ScrollBars.Both;
            m_post.Dock = DockStyle.Fill;
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem insert = new ToolStripMenuItem("Insert");
            menu.Items.Add(insert);
            Assembly plugin = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "QuotesPlugin.dll"));
            foreach (Type type in plugin.GetTypes())
            {
                InsertableContentSourceAttribute insertable = (InsertableContentSourceAttribute)Attribute.GetCustomAttribute(type, typeof(InsertableContentSourceAttribute));
                if (insertable == null || !typeof(ContentSource).IsAssignableFrom(type))
                    continue;
                ToolStripMenuItem item = new ToolStripMenuItem(insertable.MenuText);
                WriterPluginAttribute writerPlugin = (WriterPluginAttribute)Attribute.GetCustomAttribute(type, typeof(WriterPluginAttribute));
                if (writerPlugin != null)
                    item.Image = Image.FromStream(plugin.GetManifestResourceStream(type, writerPlugin.ImagePath));
                item.Click += delegate { this.Insert(type); };
                insert.DropDownItems.Add(item);
            }
            this.Controls.Add(m_post);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
        }

        /// <summary>
        /// Asks a new instance of the content source for content; OK puts it back in the post.
        /// </summary>
        private void Insert(Type type)
        {
            try
            {
                string content = m_post.Text;
                ContentSource source = (ContentSource)Activator.CreateInstance(type);
                if (source.CreateContent(this, ref content) == DialogResult.OK)
                    m_post.Text = content;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        [STAThread]
        public static void Main()
        {
            Application.Run(new HostForm());
        }
    }
}
