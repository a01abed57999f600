/*
 * Holds the plugin's identity constants; the content source's registration attribute reads the
 * name, description and publisher link from here.
 */
using System;
using WindowsLive.Writer.Api;

namespace QuotesPlugin
{
    public class Plugin
    {
        public const string PublisherUrl = "http://publisher.example/blog";
        public const string PluginName = "QuotesPlugin";
        public const string PluginDescription = "Insert quotes from quotes4all.net";
        public const string Version = "1.0";

        public Plugin()
        {
        }
    }
}
