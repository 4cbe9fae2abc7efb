/*
 * Appends log records to an XML file under a Log root. Write and WriteError each build one element
 * and pass it to Append. Append does nothing while Enabled is false; otherwise it stamps the
 * element with the local time, client id and app id, loads the whole file, adds the element under
 * the root and saves the file again.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace ErrorSystem
{
    public class XmlLogger
    {
        private readonly string _clientId;
        private readonly string _appId;
        private readonly string _fileName;
        private bool _enabled = true;

        public XmlLogger(string clientId, string appId, string fileName)
        {
            _clientId = clientId;
            _appId = appId;
            _fileName = fileName;
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public void Write(string message)
        {
            Append(new XElement("Message", message));
        }

        public void WriteError(LogEntry entry)
        {
            Append(new XElement("Error",
                new XElement("Title", entry.Title),
                new XElement("Severity", entry.Severity),
                new XElement("EntryType", entry.EntryType),
                new XElement("Id", entry.Id),
                new XElement("Module", entry.Module),
                new XElement("Method", entry.Method),
                new XElement("Message", entry.Message),
                new XElement("StackTrace", entry.StackTrace)));
        }

        private void Append(XElement element)
        {
            if (!Enabled)
            {
                return;
            }
            element.Add(new XAttribute("Time", DateTime.Now.ToString("o")),
                new XAttribute("ClientId", _clientId), new XAttribute("AppId", _appId));
            // A missing file starts a new document with an empty Log root; an existing file must
            // already be well-formed XML or Load throws.
            XDocument doc = File.Exists(_fileName) ? XDocument.Load(_fileName) : new XDocument(new XElement("Log"));
            doc.Root.Add(element);
            doc.Save(_fileName);
        }
    }
}
