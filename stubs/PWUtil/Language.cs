// Stand-in for the maker's utility library (PWUtil.Language, PWUtil5): translated texts; a text without translation is the given default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PWUtil.Language.Interfaces
{
    public interface ILanguage { }
}

namespace PWUtil.Language.Classes
{
    using PWUtil.Language.Interfaces;

    // Translations come from "<LCID>.lng" in the language folder, an INI-style file with
    // [section] lines and key=text lines. Without a folder or file every lookup gives its default.
    public class Language : ILanguage
    {
        private readonly string m_Folder;
        private readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Language(string folder)
        {
            m_Folder = folder;
            SetLanguageLCID(CultureInfo.CurrentUICulture.LCID);
        }

        public int LCID { get; private set; }

        public void SetLanguageLCID(int lcid)
        {
            var texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string file = string.IsNullOrEmpty(m_Folder) ? null : Path.Combine(m_Folder, lcid.ToString(CultureInfo.InvariantCulture) + ".lng");
            if (file != null && File.Exists(file))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line[0] == ';') continue;
                    if (line[0] == '[' && line[line.Length - 1] == ']') section = line.Substring(1, line.Length - 2).Trim();
                    else if (line.IndexOf('=') > 0)
                        texts[section + "\n" + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1);
                }
            }
            lock (m_Texts)
            {
                m_Texts.Clear();
                foreach (var kv in texts) m_Texts.Add(kv.Key, kv.Value);
                LCID = lcid;
            }
        }

        // args fill the markers %s1, %s2, ... of the text.
        public string GetString(string section, string key, string defaulttext, params string[] args)
        {
            string text;
            lock (m_Texts)
            {
                if (!m_Texts.TryGetValue((section ?? "") + "\n" + (key ?? ""), out text)) text = defaulttext;
            }
            text = text ?? "";
            if (args != null)
                for (int i = args.Length; i > 0; i--) text = text.Replace("%s" + i.ToString(CultureInfo.InvariantCulture), args[i - 1]);
            return text;
        }
    }
}

namespace PWUtil5
{
    public class clsLanguage : PWUtil.Language.Classes.Language
    {
        public clsLanguage(string folder) : base(folder) { }

        public void SetLanguageLcid(int lcid) => SetLanguageLcid(lcid, false);

        // Reloads only when the language changes, unless reload is set.
        public void SetLanguageLcid(int lcid, bool reload)
        {
            if (reload || lcid != LCID) SetLanguageLCID(lcid);
        }
    }
}
