// Part of the replacement for Aspose.Pdf: reads a watermark image (PNG, JPEG, BMP, GIF) with
// SkiaSharp, applies the stamp's opacity to its alpha channel, and hands it to PDFsharp as PNG.
using System;
using System.IO;
using PdfSharp.Drawing;
using SkiaSharp;

namespace Aspose.Pdf
{
    internal static class ImageLoader
    {
        public static (int Width, int Height) Size(string fileName)
        {
            using SKCodec codec = SKCodec.Create(fileName) ?? throw NotAnImage(fileName);
            return (codec.Info.Width, codec.Info.Height);
        }

        public static XImage Load(string fileName, double opacity)
        {
            using SKBitmap source = SKBitmap.Decode(fileName) ?? throw NotAnImage(fileName);
            using var target = new SKBitmap(source.Width, source.Height);
            using (SKImage image = SKImage.FromBitmap(source))
            using (var canvas = new SKCanvas(target))
            using (var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)Math.Round(Math.Clamp(opacity, 0, 1) * 255)) })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawImage(image, 0, 0, new SKSamplingOptions(), paint);
            }
            using SKData png = target.Encode(SKEncodedImageFormat.Png, 100);
            return XImage.FromStream(new MemoryStream(png.ToArray()));
        }

        private static InvalidDataException NotAnImage(string fileName)
        {
            return new InvalidDataException($"'{fileName}' is not a readable image.");
        }
    }
}
