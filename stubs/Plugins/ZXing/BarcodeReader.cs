// Stand-in for the Unity build of ZXing (zxing.unity.dll): the non-generic BarcodeReader over Color32 pixels, handing on to ZXing.Net.
using UnityEngine;

namespace ZXing
{
	public class BarcodeReader
	{
		readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();

		public Result Decode(Color32[] pixels, int width, int height)
		{
			if (pixels == null || width <= 0 || height <= 0 || pixels.Length < width * height) return null;
			var bytes = new byte[width * height * 4];
			for (int i = 0, j = 0; i < width * height; i++)
			{
				var c = pixels[i];
				bytes[j++] = c.r; bytes[j++] = c.g; bytes[j++] = c.b; bytes[j++] = c.a;
			}
			return reader.Decode(new RGBLuminanceSource(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
		}
	}
}
