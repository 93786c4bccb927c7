using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// One server connection of OPCXMLCONFIG.xml.
    /// </summary>
    public class Connection
    {
        public string ConnectionName { get; set; }
        public string HostName { get; set; }
        public string ServerUrl { get; set; }

        /// <summary>
        /// Encrypted (ConnectionForm.Encrypt), as is PassWord.
        /// </summary>
        public string UserName { get; set; }
        public string PassWord { get; set; }

        /// <summary>
        /// Milliseconds, as text.
        /// </summary>
        public string SubscriptionPingRate { get; set; } = "10000";
    }

    /// <summary>
    /// The connections in OPCXMLCONFIG.xml of a folder (the folder ends with a separator). A server
    /// name is matched on its text after the last backslash, so "HOST\Conn1" is "Conn1".
    /// </summary>
    public class OpcConfig
    {
        public const string FileName = "OPCXMLCONFIG.xml";

        private static string Name(string server)
        {
            return server.Substring(server.LastIndexOf('\\') + 1);
        }

        private static XElement Find(XDocument doc, string server)
        {
            return doc.Root.Elements("Connection").FirstOrDefault(c => (string)c.Element("ConnectionName") == Name(server));
        }

        /// <summary>
        /// The connection names, separated by ';'.
        /// </summary>
        public string GetServerListFromFile(string dir)
        {
            return string.Join(";", XDocument.Load(dir + FileName).Root.Elements("Connection").Select(c => (string)c.Element("ConnectionName")));
        }

        public Connection GetOpcConfig(string dir, string server)
        {
            XElement entry = Find(XDocument.Load(dir + FileName), server);
            if (entry == null)
                throw new ArgumentException("Unknown connection " + server);
            return new Connection
            {
                ConnectionName = (string)entry.Element("ConnectionName"),
                HostName = (string)entry.Element("HostName"),
                ServerUrl = (string)entry.Element("ServerUrl"),
                UserName = (string)entry.Element("UserName"),
                PassWord = (string)entry.Element("PassWord"),
                SubscriptionPingRate = (string)entry.Element("SubscriptionPingRate"),
            };
        }

        /// <summary>
        /// False, and no change, when the file or the connection is missing.
        /// </summary>
        public bool DeleteServer(string dir, string server)
        {
            try
            {
                XDocument doc = XDocument.Load(dir + FileName);
                XElement entry = Find(doc, server);
                if (entry == null)
                    return false;
                entry.Remove();
                doc.Save(dir + FileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a connection in place of the one named oldName (a new one when there is none),
        /// creating the file when needed.
        /// </summary>
        public void SaveServer(string dir, string oldName, Connection connection)
        {
            XDocument doc = File.Exists(dir + FileName) ? XDocument.Load(dir + FileName) : new XDocument(new XElement("OPCXMLCONFIG"));
            XElement entry = new XElement("Connection",
                new XElement("ConnectionName", connection.ConnectionName),
                new XElement("HostName", connection.HostName),
                new XElement("ServerUrl", connection.ServerUrl),
                new XElement("UserName", connection.UserName),
                new XElement("PassWord", connection.PassWord),
                new XElement("SubscriptionPingRate", connection.SubscriptionPingRate));
            XElement old = string.IsNullOrEmpty(oldName) ? null : Find(doc, oldName);
            if (old != null)
                old.ReplaceWith(entry);
            else
                doc.Root.Add(entry);
            doc.Save(dir + FileName);
        }
    }
}
