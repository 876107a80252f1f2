// Stand-in for the maker's utility library (PWUtil5): device and diagnosis icons; the art is missing, so they are blank.
using System;
using System.Drawing;
using System.IO;
using PWID.Enumerations;

namespace PWUtil5.Resources.Images
{
    internal static class clsBlankIcon
    {
        public static readonly Icon Blank = Create();

        // A fully transparent 32-bit 16x16 icon, written as .ico data so no native icon handle is needed.
        private static Icon Create()
        {
            const int size = 16;
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                int xor = size * size * 4, and = size * 4, image = 40 + xor + and;
                w.Write((short)0); w.Write((short)1); w.Write((short)1);
                w.Write((byte)size); w.Write((byte)size); w.Write((byte)0); w.Write((byte)0);
                w.Write((short)1); w.Write((short)32); w.Write(image); w.Write(22);
                w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
                w.Write(0); w.Write(xor + and); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(new byte[xor]);
                for (int i = 0; i < and; i++) w.Write((byte)0xFF);
                w.Flush();
                ms.Position = 0;
                return new Icon(ms);
            }
        }
    }
}

namespace PWUtil5
{
    using PWUtil5.Resources.Images;

    public enum enumDtmIconType
    {
        DEVICE = 1,
        DEVICE_BUS = 2,
        HOST = 3,
        Communication = 4,
        ModuleIcon = 5,
    }

    public static class DtmIcons
    {
        /// <summary>
        /// The type is ignored here: every kind gives the same transparent 16x16 icon, since this
        /// stub has none of the library's pictures.
        /// </summary>
        public static Icon GetIcon(enumDtmIconType type) => clsBlankIcon.Blank;
    }

    public static class DiagnosisInfo
    {
        /// <summary>
        /// Every diagnosis state gets the same blank icon.
        /// </summary>
        public static Icon GetIcon(PACTwareEnumProjectNodeDiagnosisState state) => clsBlankIcon.Blank;

        public static string GetText(PACTwareEnumProjectNodeDiagnosisState state) => state.ToString();
    }
}
