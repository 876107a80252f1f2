using PWID.Interfaces;

namespace PWDO_FDT.Classes
{
    /// <summary>
    /// Version texts of a catalogue entry as the version screens show them: the version, and its
    /// date in brackets where the DTM gives one.
    /// </summary>
    internal static class clsCatalogueNodeExtensions
    {
        public static string DeviceTypeVersionDisplayString(this IPACTwareCatalogueNode node)
        {
            return DisplayString(node.DeviceTypeVersion, node.DeviceTypeVersionDate);
        }

        public static string DTMVersionDisplayString(this IPACTwareCatalogueNode node)
        {
            return DisplayString(node.DTMVersion, node.DTMVersionDate);
        }

        private static string DisplayString(string version, string date)
        {
            return string.IsNullOrEmpty(date) ? version : version + " (" + date + ")";
        }
    }
}
