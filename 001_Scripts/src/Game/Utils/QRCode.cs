/*
 * Converts between text and QR images with ZXing. GenerateTexture renders the content to a pixel
 * buffer and copies it into a new Texture2D. DecodeImage turns Unity Color32 pixels into an RGBA
 * byte buffer for the reader. Both flip rows, because ZXing rows run top to bottom while Unity
 * pixel arrays start at the bottom row.
 */
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

// 二维码: 生成贴图, 识别摄像头画面
public static class QRCode
{
    public static Texture2D GenerateTexture(string content, int width, int height)
    {
        BarcodeWriterPixelData writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = width, Height = height, Margin = 1, CharacterSet = "UTF-8" }
        };
        ZXing.Rendering.PixelData data = writer.Write(content);
        // Sized from the rendered data rather than the requested size.
        Color32[] pixels = new Color32[data.Width * data.Height];
        for (int y = 0; y < data.Height; y++)
        {
            for (int x = 0; x < data.Width; x++)
            {
                int i = (y * data.Width + x) * 4;   // BGRA, 从上往下
                // Example: with height 4, source row 0 (top) lands in destination row 3. The bytes
                // B,G,R,A become the Color32 fields r,g,b,a.
                pixels[(data.Height - 1 - y) * data.Width + x] = new Color32(data.Pixels[i + 2], data.Pixels[i + 1], data.Pixels[i], data.Pixels[i + 3]);
            }
        }
        Texture2D texture = new Texture2D(data.Width, data.Height);
        texture.SetPixels32(pixels);
        texture.Apply();
        return texture;
    }

    //识别不到时返回 null
    public static string DecodeImage(Color32[] pixels, int width, int height)
    {
        // pixels must hold at least width*height entries, or the indexing below throws.
        byte[] rgba = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // The same flip as in GenerateTexture, so a texture's pixels can be passed here
                // unchanged.
                Color32 c = pixels[(height - 1 - y) * width + x];   // GetPixels32 从下往上
                int i = (y * width + x) * 4;
                rgba[i] = c.r;
                rgba[i + 1] = c.g;
                rgba[i + 2] = c.b;
                rgba[i + 3] = c.a;
            }
        }
        BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
        // TryHarder searches more thoroughly at the cost of speed, and only QR codes are looked
        // for.
        reader.Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE } };
        Result result = reader.Decode(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
        return result == null ? null : result.Text;
    }
}
