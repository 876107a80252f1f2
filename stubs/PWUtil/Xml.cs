// Stand-in for the maker's utility library (PWUtil5): XML document with the prefixes of its own namespaces, and a keyed value stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace PWUtil5
{
    // The prefixes declared anywhere in the document can be used in XPath; "x" stands for the
    // namespace of the root element.
    public class clsXml : XmlDocument
    {
        private readonly string m_Prefix;
        private readonly string m_NamespaceUri;
        private XmlNamespaceManager m_NamespaceManager;
        private XmlElement m_NamespaceRoot;

        public clsXml() : this(null, null) { }

        // prefix is bound to namespaceuri in XPath, whatever the document declares.
        public clsXml(string prefix, string namespaceuri)
        {
            m_Prefix = prefix;
            m_NamespaceUri = namespaceuri;
            XmlResolver = null;
        }

        public string XmlStream
        {
            get { return OuterXml; }
            set { LoadXml(value); }
        }

        public XmlNamespaceManager NamespaceManager
        {
            get
            {
                if (m_NamespaceManager == null || m_NamespaceRoot != DocumentElement)
                {
                    var nsm = new XmlNamespaceManager(NameTable);
                    if (!string.IsNullOrEmpty(m_Prefix)) nsm.AddNamespace(m_Prefix, m_NamespaceUri ?? "");
                    if (DocumentElement != null)
                    {
                        foreach (XmlNode node in DocumentElement.SelectNodes("//namespace::*"))
                        {
                            string prefix = node.LocalName == "xmlns" ? "" : node.LocalName;
                            if (prefix.Length > 0 && prefix != "xml" && !nsm.HasNamespace(prefix)) nsm.AddNamespace(prefix, node.Value);
                        }
                        if (DocumentElement.NamespaceURI.Length > 0 && !nsm.HasNamespace("x")) nsm.AddNamespace("x", DocumentElement.NamespaceURI);
                    }
                    m_NamespaceManager = nsm;
                    m_NamespaceRoot = DocumentElement;
                }
                return m_NamespaceManager;
            }
        }

        public new XmlNode SelectSingleNode(string xpath) => base.SelectSingleNode(xpath, NamespaceManager);

        public XmlElement GetFirstElement(string xpath, XmlNode context = null)
        {
            return (context ?? this).SelectSingleNode(xpath, NamespaceManager) as XmlElement;
        }

        // The text of the element (or the value of the attribute) the path leads to. Without a context the path may
        // start with the root's name or below the root; a last step that names no element names an attribute.
        public string GetInformation(string xpath, XmlNode context = null, string defaultvalue = "")
        {
            XmlNode node = null;
            foreach (XmlNode from in context != null ? new[] { context } : new XmlNode[] { this, DocumentElement })
                foreach (string path in new[] { xpath, Regex.Replace(xpath, @"(^|/)([\w.-]+(:[\w.-]+)?)$", "$1@$2") })
                    node = node ?? from?.SelectSingleNode(path, NamespaceManager);
            if (node == null) return defaultvalue;
            return node is XmlElement ? node.InnerText : node.Value;
        }

        public XmlElement GetFirstChildElement(XmlNode parent)
        {
            XmlNode node = parent?.FirstChild;
            while (node != null && !(node is XmlElement)) node = node.NextSibling;
            return (XmlElement)node;
        }

        public XmlElement GetNextElement(XmlNode element)
        {
            XmlNode node = element?.NextSibling;
            while (node != null && !(node is XmlElement)) node = node.NextSibling;
            return (XmlElement)node;
        }
    }

    // Writes named values as a small XML text: <PWDATA type=".." version=".."><Item name="..">value</Item>...</PWDATA>.
    public class PWDataWriter : IDisposable
    {
        private XmlWriter m_Writer;

        public PWDataWriter(Stream stream, string datatype, string version)
        {
            m_Writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false, Indent = true });
            m_Writer.WriteStartElement("PWDATA");
            m_Writer.WriteAttributeString("type", datatype ?? "");
            m_Writer.WriteAttributeString("version", version ?? "");
        }

        public void AddData(string name, object value)
        {
            if (m_Writer == null) throw new ObjectDisposedException(nameof(PWDataWriter));
            string text;
            if (value is DateTime dt) text = dt.ToString("o", CultureInfo.InvariantCulture);
            else text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            m_Writer.WriteStartElement("Item");
            m_Writer.WriteAttributeString("name", name);
            m_Writer.WriteString(text);
            m_Writer.WriteEndElement();
        }

        public void Close()
        {
            if (m_Writer == null) return;
            m_Writer.WriteEndElement();
            m_Writer.Flush();
            m_Writer.Close();
            m_Writer = null;
        }

        public void Dispose() => Close();
    }

    public class PWDataReader : IDisposable
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
        private readonly bool m_Valid;

        public PWDataReader(Stream stream, bool closestream)
        {
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(stream);
                if (doc.DocumentElement?.Name == "PWDATA")
                {
                    foreach (XmlElement item in doc.DocumentElement.SelectNodes("Item"))
                        m_Values[item.GetAttribute("name")] = item.InnerText;
                    m_Valid = true;
                }
            }
            catch (XmlException ex)
            {
                PWDebug.ShowData(2, "PWDataReader: invalid data: " + ex.Message);
            }
            finally
            {
                if (closestream) stream.Close();
            }
        }

        public bool IsValid() => m_Valid;

        // Gives the stored value, or the default when the name is missing or does not convert.
        public bool GetValue<T>(string name, out T value, T defaultvalue)
        {
            value = defaultvalue;
            if (name == null || !m_Values.TryGetValue(name, out string text)) return false;
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type == typeof(string) || type == typeof(object)) value = (T)(object)text;
                else if (type == typeof(DateTime)) value = (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                else if (type.IsEnum) value = (T)Enum.Parse(type, text);
                else value = (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException)
            {
                value = defaultvalue;
                return false;
            }
        }

        public void Dispose() { }
    }
}
