using System.IO;
using eCard.Abstractions;
using eCard.Helpers;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

[assembly: Dependency(typeof(BarcodeService))]
namespace eCard.Helpers
{
	/// <summary>
	/// A CODE_128 barcode of the text, as a 32-bit BMP image.
	/// </summary>
	public class BarcodeService : IBarcodeService
	{
		public Stream CreateFromText(string text, int width = 300, int height = 130)
		{
			var writer = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.CODE_128,
				Options = new EncodingOptions { Width = width, Height = height, Margin = 0 }
			};
			var image = writer.Write(text);

			var stream = new MemoryStream();
			var bmp = new BinaryWriter(stream);
			// File header, then a BITMAPINFOHEADER for top-down BGRA rows.
			bmp.Write(new[] { (byte)'B', (byte)'M' });
			bmp.Write(54 + image.Pixels.Length);
			bmp.Write(0);
			bmp.Write(54);
			bmp.Write(40);
			bmp.Write(image.Width);
			bmp.Write(-image.Height);
			bmp.Write((short)1);
			bmp.Write((short)32);
			bmp.Write(0);
			bmp.Write(image.Pixels.Length);
			// Resolution and palette fields, all zero.
			bmp.Write(new byte[16]);
			bmp.Write(image.Pixels);
			bmp.Flush();
			stream.Position = 0;
			return stream;
		}
	}
}
