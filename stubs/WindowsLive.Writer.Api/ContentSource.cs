// Stand-in for Windows Live Writer's plug-in API (WindowsLive.Writer.Api), which cannot be had here.
using System;
using System.Windows.Forms;

namespace WindowsLive.Writer.Api
{
    /// <summary>
    /// A plug-in that Writer asks for content to insert into the post.
    /// </summary>
    public abstract class ContentSource
    {
        /// <summary>
        /// Shows the plug-in's UI and sets content; OK tells Writer to insert it.
        /// </summary>
        public abstract DialogResult CreateContent(IWin32Window dialogOwner, ref string content);
    }

    /// <summary>
    /// Identifies a plug-in class to Writer; ImagePath names its icon, embedded beside the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WriterPluginAttribute : Attribute
    {
        private string m_publisherUrl;
        private string m_imagePath;
        private string m_description;

        public WriterPluginAttribute(string id, string name)
        {
        }

        public string PublisherUrl
        {
            get { return m_publisherUrl; }
            set { m_publisherUrl = value; }
        }

        public string ImagePath
        {
            get { return m_imagePath; }
            set { m_imagePath = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }

    /// <summary>
    /// Lists a ContentSource in Writer's Insert menu under the menu text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InsertableContentSourceAttribute : Attribute
    {
        private string m_menuText;

        public InsertableContentSourceAttribute(string menuText)
        {
            m_menuText = menuText;
        }

        public string MenuText
        {
            get { return m_menuText; }
        }
    }
}
