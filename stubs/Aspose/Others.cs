// Replacement for Aspose.Page (XPS), Aspose.Slides and Aspose.Imaging (paid licences, not used here).
// Only ViewerPage's XPS/OXPS preview methods call the XPS members, and nothing in this tool calls
// those methods: they are plain stand-ins that say so.
using System;
using System.IO;

namespace Aspose.Page
{
    public class License
    {
        /// <summary>The replacement has no evaluation limits to lift.</summary>
        public void SetLicense(Stream stream)
        {
        }
    }
}

namespace Aspose.Page.XPS
{
    public class XpsDocument : IDisposable
    {
        public XpsDocument(string fileName)
        {
            throw new NotSupportedException("Loading XPS files is not supported by this replacement of Aspose.Page.");
        }

        public int TotalPageCount => 0;

        public byte[][][] SaveAsImageBytes(Presentation.Image.PngSaveOptions options)
        {
            throw new NotSupportedException("Rendering XPS files is not supported by this replacement of Aspose.Page.");
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Page.XPS.Presentation.Image
{
    public class PngSaveOptions
    {
        public float Resolution { get; set; }
        public int[] PageNumbers { get; set; }
    }
}

namespace Aspose.Slides
{
    public class License
    {
        /// <summary>The replacement has no evaluation limits to lift.</summary>
        public void SetLicense(Stream stream)
        {
        }
    }
}

namespace Aspose.Imaging
{
    public class License
    {
        /// <summary>The replacement has no evaluation limits to lift.</summary>
        public void SetLicense(Stream stream)
        {
        }
    }
}
