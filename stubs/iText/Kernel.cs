// Stand-in for iText 7's kernel (no registry here serves iText), over PDFsharp: opens a PDF for changes,
// embeds files and keeps the drawing state that iText.Layout.Canvas draws with.
using System.Collections.Generic;
using System.IO;
using iText.Kernel.Colors;
using iText.Kernel.Pdf.Extgstate;

namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        internal string path;

        public PdfReader(string path)
        {
            this.path = path;
        }
    }

    public class PdfVersion
    {
        internal int version;

        public static readonly PdfVersion PDF_2_0 = new PdfVersion { version = 20 };
    }

    public class WriterProperties
    {
        internal PdfVersion version;

        public WriterProperties SetPdfVersion(PdfVersion version)
        {
            this.version = version;
            return this;
        }
    }

    public class PdfWriter
    {
        internal string path;
        internal WriterProperties properties;

        public PdfWriter(string path) : this(path, new WriterProperties())
        {
        }

        public PdfWriter(string path, WriterProperties properties)
        {
            this.path = path;
            this.properties = properties;
        }
    }

    public class PdfDocument
    {
        internal PdfSharp.Pdf.PdfDocument pdf;
        PdfWriter writer;

        // The reader's file is read whole, so that it may be deleted before Close writes the writer's file.
        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            pdf = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(File.ReadAllBytes(reader.path)), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            this.writer = writer;
            if (writer.properties.version != null)
            {
                pdf.Version = writer.properties.version.version;
            }
        }

        public int GetNumberOfPages()
        {
            return pdf.PageCount;
        }

        public PdfPage GetPage(int number)
        {
            return new PdfPage { page = pdf.Pages[number - 1] };
        }

        public PdfPage GetFirstPage()
        {
            return GetPage(1);
        }

        public iText.Kernel.Geom.Rectangle GetDefaultPageSize()
        {
            // Always A4 in this stub; iText returns the size set for the document, which is A4
            // unless changed.
            return new iText.Kernel.Geom.Rectangle(0, 0, 595, 842);
        }

        public void AddFileAttachment(string key, iText.Kernel.Pdf.Filespec.PdfFileSpec fs)
        {
            pdf.AddEmbeddedFile(key, new MemoryStream(fs.bytes));
        }

        public void Close()
        {
            pdf.Save(writer.path);
        }
    }

    public class PdfPage
    {
        internal PdfSharp.Pdf.PdfPage page;

        public PdfStream NewContentStreamBefore()
        {
            // Returns an empty stream not tied to the page, unlike iText, which inserts a new
            // content stream ahead of the page's own.
            return new PdfStream();
        }
    }

    public class PdfStream
    {
    }

    public class PdfResources
    {
    }
}

namespace iText.Kernel.Pdf.Filespec
{
    public class PdfFileSpec
    {
        internal byte[] bytes;

        public static PdfFileSpec CreateEmbeddedFileSpec(iText.Kernel.Pdf.PdfDocument doc, byte[] fileStore, string description, string fileDisplay, object mimeType, object fileParameter, object afRelationshipValue)
        {
            // Only the bytes are kept; the description, display name, MIME type and relationship
            // are dropped, which iText writes into the file specification.
            return new PdfFileSpec { bytes = fileStore };
        }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        internal iText.Kernel.Pdf.PdfPage page;
        internal Color fill = ColorConstants.BLACK;
        internal float opacity = 1;
        Stack<KeyValuePair<Color, float>> states = new Stack<KeyValuePair<Color, float>>();

        public PdfCanvas(iText.Kernel.Pdf.PdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// All three arguments are ignored in this stub, so the canvas has no page; iText draws
        /// into the given stream.
        /// </summary>
        public PdfCanvas(iText.Kernel.Pdf.PdfStream contentStream, iText.Kernel.Pdf.PdfResources resources, iText.Kernel.Pdf.PdfDocument document)
        {
        }

        public PdfCanvas SetFillColor(Color color)
        {
            fill = color;
            return this;
        }

        public PdfCanvas SaveState()
        {
            states.Push(new KeyValuePair<Color, float>(fill, opacity));
            return this;
        }

        public PdfCanvas SetExtGState(PdfExtGState state)
        {
            opacity = state.fillOpacity;
            return this;
        }

        public PdfCanvas RestoreState()
        {
            fill = states.Peek().Key;
            opacity = states.Pop().Value;
            return this;
        }
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState
    {
        internal float fillOpacity = 1;

        public PdfExtGState SetFillOpacity(float fillOpacity)
        {
            this.fillOpacity = fillOpacity;
            return this;
        }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal int red;
        internal int green;
        internal int blue;
    }

    public class ColorConstants
    {
        public static readonly Color BLACK = new Color();
        public static readonly Color RED = new Color { red = 255 };
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal string name;
    }

    public class PdfFontFactory
    {
        public static PdfFont CreateFont(iText.IO.Font.FontProgram fontProgram)
        {
            return new PdfFont { name = fontProgram.name };
        }
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        internal float x;
        internal float y;
        internal float width;
        internal float height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}

namespace iText.IO.Font
{
    public class FontProgram
    {
        internal string name;
    }

    public class FontProgramFactory
    {
        public static FontProgram CreateFont(string name)
        {
            return new FontProgram { name = name };
        }
    }

    public class FontConstants
    {
        public const string HELVETICA = "Helvetica";
    }
}
