// Stand-in for the maker's utility library (PWUtil5): ids, string helpers, registry and file access.
using System;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;

namespace PWUtil5
{
    public static class clsGuid
    {
        public static string GetGuid() => GetGuid(true);

        public static string GetGuid(bool braces) => Guid.NewGuid().ToString(braces ? "B" : "D").ToUpperInvariant();
    }

    public static class clsStringUtil
    {
        // Cuts the text up to the first separator off and returns it; text keeps the rest
        // (empty when no separator is left). skipempty jumps over leading separators.
        public static string NextString(ref string text, string separator) => NextString(ref text, separator, false);

        public static string NextString(ref string text, string separator, bool skipempty)
        {
            string result;
            do
            {
                text = text ?? "";
                int pos = string.IsNullOrEmpty(separator) ? -1 : text.IndexOf(separator, StringComparison.Ordinal);
                if (pos < 0)
                {
                    result = text;
                    text = "";
                }
                else
                {
                    result = text.Substring(0, pos);
                    text = text.Substring(pos + separator.Length);
                }
            } while (skipempty && result.Length == 0 && text.Length > 0);
            return result;
        }

        // Puts fill in the place of the markers %s1 and %s.
        public static string FillString(string text, string fill)
        {
            return (text ?? "").Replace("%s1", fill ?? "").Replace("%s", fill ?? "");
        }

        // Turns the escapes \n, \r and \t written in texts into the characters.
        public static string FormatString(string text)
        {
            return (text ?? "").Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }

        public static string RemoveBraces(string text)
        {
            return (text ?? "").Trim().TrimStart('{').TrimEnd('}');
        }

        public static string AnsiToHtml(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    default:
                        if (c > 127) sb.Append("&#").Append(((int)c).ToString(CultureInfo.InvariantCulture)).Append(';');
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }

    public static class clsRegistry
    {
        private static string Combine(string path, string subkey)
        {
            path = (path ?? "").Trim('\\');
            subkey = (subkey ?? "").Trim('\\');
            return path.Length == 0 ? subkey : subkey.Length == 0 ? path : path + "\\" + subkey;
        }

        public static object GetRegValue(RegistryKey root, string path, string subkey, string name, object defaultvalue)
        {
            bool isempty = false;
            return GetRegValue(root, path, subkey, name, defaultvalue, ref isempty);
        }

        // A missing key or value (or a registry error) gives the default and sets isempty.
        public static object GetRegValue(RegistryKey root, string path, string subkey, string name, object defaultvalue, ref bool isempty)
        {
            isempty = true;
            try
            {
                using (RegistryKey key = root?.OpenSubKey(Combine(path, subkey), false))
                {
                    object value = key?.GetValue(name ?? "");
                    if (value != null)
                    {
                        isempty = false;
                        return value;
                    }
                }
            }
            catch (Exception ex)
            {
                PWDebug.ShowData(2, "Registry read " + Combine(path, subkey) + "\\" + name + " failed: " + ex.Message);
            }
            return defaultvalue;
        }

        public static string GetRegValueString(RegistryKey root, string path, string subkey, string name, string defaultvalue)
        {
            return Convert.ToString(GetRegValue(root, path, subkey, name, defaultvalue), CultureInfo.InvariantCulture);
        }

        // A user setting wins over the machine-wide one.
        public static string GetSettingExt(string path, string section, string name, string defaultvalue)
        {
            bool isempty = false;
            object value = GetRegValue(Registry.CurrentUser, path, section, name, null, ref isempty);
            if (isempty) value = GetRegValue(Registry.LocalMachine, path, section, name, defaultvalue);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public static class clsFile
    {
        // Grants everyone full access to the file; false where the platform has no file ACLs.
        public static bool AllowAllAccess(string filename)
        {
            try
            {
                FileSecurity security = File.GetAccessControl(filename);
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(filename, security);
                return true;
            }
            catch (Exception ex)
            {
                PWDebug.ShowData(2, "AllowAllAccess " + filename + ": " + ex.Message);
                return false;
            }
        }
    }
}
