// Font resolver for the PDFsharp work of the Aspose.Words and iText stand-ins: PDFsharp draws no text
// until one is set. Every family is served by Debian's DejaVu Sans.
using System.IO;
using PdfSharp.Fonts;

namespace SylaTec
{
    class DejaVuFontResolver : IFontResolver
    {
        public static void Use()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo("DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        }
    }
}
