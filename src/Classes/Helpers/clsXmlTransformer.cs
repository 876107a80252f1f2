/*
 * Builds an XSL stylesheet for a device print document and applies it. The constructor chooses a
 * template file according to WPF UI support. If that file exists, it reads the file and fills a
 * dictionary of label placeholders with German fallback texts. TransformPrintDoc uses the
 * stylesheet embedded in the document when there is one. Otherwise it fills the template's
 * placeholders with localized labels and its xsl:param values with registry print settings.
 * TransformXml then runs XslCompiledTransform; any failure produces an empty string, not an
 * exception.
 */
using System;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml;
using System.Collections.Generic;
using PWID.Enumerations;
using PWUtil5;
using PWID.Interfaces;
using System.Text;

namespace PWDO_FDT.Classes.Helpers
{
    class clsXmlTransformer
    {
        /// <summary>
        /// Registry root that print settings are read from, under the CPRINTSETTINGS subkey.
        /// </summary>
        private string m_RegPath = "";
        private PWUtil5.clsLanguage m_Language;
        /// <summary>
        /// Template text; it stays empty when the template file does not exist, and that disables
        /// the template branch in TransformPrintDoc.
        /// </summary>
        private string m_XslStyleStream = "";
        private const string CSETTINGS = "Settings";
        private const string CPRINTSETTINGS = "Settings\\Print";
        /// <summary>
        /// Keys are both the $(Key) placeholder names in the template and the keys looked up in the
        /// language's "Print" section; values are German default texts.
        /// </summary>
        private Dictionary<string, string> m_Dict;


        public clsXmlTransformer(clsPWDO pwdo)
        {
            m_RegPath = pwdo.PWPOUiKernel.SystemInformation.LocalMachineRegistryPath;
            m_Language = pwdo.PWMainLanguage;
            string xslpath = "";
            // The WPF and non-WPF cases read different template files from the same XSL template
            // folder.
            if (pwdo.PWPOUiKernel.WPFUiSupported)
            {
                xslpath = System.IO.Path.Combine(pwdo.PWPOUiKernel.SystemInformation.XSLTemplatePath, "DTMWPFSTYLE.XSL");
            }
            else
            {
                xslpath = System.IO.Path.Combine(pwdo.PWPOUiKernel.SystemInformation.XSLTemplatePath, "DTMSTYLE.XSL");
            }

            // The dictionary is created before the file check, so it is never null; it is filled
            // only when the template exists.
            m_Dict = new Dictionary<string, string>();
            if (System.IO.File.Exists(xslpath))
            {
                m_XslStyleStream = System.IO.File.ReadAllText(xslpath);

                //Übersetzung mit Sprache importieren
                m_Dict.Add("DeviceDescription", "Geräte Beschreibung");
                // Dictionary.Add throws on a repeated key, so each placeholder name may appear
                // only once in this list.
                m_Dict.Add("Manufacturer", "Hersteller");
                m_Dict.Add("Device", "Gerät");
                m_Dict.Add("Description", "Beschreibung");
                m_Dict.Add("ProjectPath", "Projekt Pfad");
                m_Dict.Add("Unit", "Einheit");
                m_Dict.Add("Range", "Bereich");
                m_Dict.Add("LowerValue", "Untere Grenze");
                m_Dict.Add("UpperValue", "Obere Grenze");
                m_Dict.Add("Version", "Version");
                m_Dict.Add("Classification", "Klassifikation");
                m_Dict.Add("DeviceParameters", "Geräte-Parameter");
                m_Dict.Add("Name", "Name");
                m_Dict.Add("Value", "Wert");
                m_Dict.Add("State", "Status");
                m_Dict.Add("UnitList", "Einheit-Liste");
                m_Dict.Add("Tag", "Tag");
                m_Dict.Add("Address", "Adresse");
                m_Dict.Add("Channel", "Kanal");
                m_Dict.Add("DeviceTag", "Geräte Tag");
                m_Dict.Add("DeviceType", "Geräte Typ (DTM)");
                m_Dict.Add("Generated", "Erfasst");
                m_Dict.Add("LastChanged", "Letzte Änderung");
                m_Dict.Add("Comment", "Kommentar");
                m_Dict.Add("DevSpecData", "Geräte-spezifische Daten");
            }
        }

        /// <summary>
        /// Returns the transformed print output as text, or "" when no stylesheet is available or
        /// the transform fails.
        /// </summary>
        public string TransformPrintDoc(IPACTwareProjectNode projnod, string printXML)
        {
            PWUtil5.clsXml printxml = new PWUtil5.clsXml();
            string errortext = "";
            string xslstream = "";

            //XSL-Header entfernen
            printXML = printXML.Replace("<?xml:stylesheet type=\"text/xsl\" href=\"DTMDocumentationStyle.xsl\"?>", "");
            // Runs after the replace above, so the specific DTMDocumentationStyle instruction is
            // already gone; any other old-style "xml:stylesheet" instruction is then rewritten to
            // the standard "xml-stylesheet" form.
            printXML = printXML.Replace("<?xml:stylesheet type=\"text/xsl\"", "<?xml-stylesheet type=\"text/xsl\"");

            printxml.XmlStream = printXML;
            // A stylesheet embedded in the document takes priority over the template when its
            // inner XML is not empty.
            XmlNode style = printxml.SelectSingleNode("x:FDT/x:DTMStyleForCompleteDocument");

            // Without an own stylesheet and without a template, xslstream stays empty and the
            // transform returns "".
            if ((style == null || string.IsNullOrEmpty(style.InnerXml)) && m_XslStyleStream != "")
            {
                xslstream = m_XslStyleStream;

                // The device caption from the project node fills $(DTMNAME) after passing through
                // AnsiToHtml.
                xslstream = xslstream.Replace("$(DTMNAME)", clsStringUtil.AnsiToHtml(projnod.Caption));

                foreach (KeyValuePair<string, string> entry in m_Dict)
                {                   
                    // Every $(Key) token is replaced by the "Print" language string for Key, with
                    // the dictionary text passed along. Example: $(Unit) becomes the localized
                    // "Unit" label, with "Einheit" as its listed default.
                    xslstream = xslstream.Replace("$(" + entry.Key + ")", clsStringUtil.AnsiToHtml(m_Language.GetString("Print", entry.Key, entry.Value)));
                }

                // The filled template is parsed again so its xsl:param nodes can be edited; the
                // placeholder replacements must leave it well-formed XML.
                printxml = new clsXml();
                printxml.XmlStream = xslstream;
                XmlNode xslElement = printxml.SelectSingleNode("/xsl:stylesheet");

                // The template must declare each xsl:param named here. Each one receives the value
                // stored under Settings\Print or the given default: "table" for the parameter view
                // and "1" for the on/off switches.
                xslElement.SelectSingleNode("./xsl:param[@name = \"parParsView\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintParsView", "table");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parGridLines\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintGridLines", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parDeviceDescr\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintDeviceDescr", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parGraphics\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintGraphics", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parParGroupTitle\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintParGroupTitle", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parAttrNames\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintAttrNames", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parUnit\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintUnit", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parStatus\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintStatus", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parRanges\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintRanges", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parDescription\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintDescription", "1");
                xslElement.SelectSingleNode("./xsl:param[@name = \"parUnitList\"]", printxml.NamespaceManager).InnerText = clsRegistry.GetSettingExt(m_RegPath, CPRINTSETTINGS, "PrintUnitList", "1");

                // Takes only the root element's XML, without any XML declaration, as the
                // stylesheet to apply.
                xslstream = printxml.DocumentElement.OuterXml;
            }
            else if (style != null)
            {
                // The embedded stylesheet is used as is: no placeholders or parameters are filled
                // in.
                xslstream = style.InnerXml;
            }
            
            // The error text is discarded, so a caller sees a failed transform only as an empty
            // result.
            return TransformXml(xslstream, printXML, out errortext);
        }

        /// <summary>
        /// Compiles xslstream and applies it to srcxml. It returns the output and leaves errortext
        /// empty, or returns "" and puts the exception message in errortext.
        /// </summary>
        private string TransformXml(string xslstream, string srcxml, out string errortext)
        {
            string result = "";
            errortext = "";


            // An empty stylesheet skips the transform, and the result stays "".
            if (xslstream != "")
            {
                try
                {
                    XslCompiledTransform myXslTrans = new XslCompiledTransform();

                    XPathDocument myXPathDoc = new XPathDocument(new StringReader(srcxml));
                    StringBuilder transformed = new StringBuilder();
                    TextWriter output = new StringWriter(transformed);

                    // With XmlResolver set to null, external references in the stylesheet text are
                    // not resolved while it loads.
                    myXslTrans.Load(new XmlTextReader(new StringReader(xslstream)) { XmlResolver = null });
                    // No argument list is passed, so the xsl:param values written into the
                    // stylesheet text are the ones that apply.
                    myXslTrans.Transform(myXPathDoc, null, output);

                    result = transformed.ToString();

                    PWDebug.ShowData(0, " Transformed Response <" + result + ">");
                }
                catch (Exception ex)
                {
                    errortext = ex.Message;
                    PWDebug.ShowData(0, " Transform exception <" + ex.Message + ">");
                }
            }

            return result;

        }
    }
}
