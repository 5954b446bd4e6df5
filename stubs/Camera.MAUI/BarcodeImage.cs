// Stands in for Camera.MAUI (not served): UseMauiCameraView and BarcodeImage, an Image that shows
// its Barcode text encoded with ZXing.Net as a PNG in the format, size and colours set.
using System.IO.Compression;
using ZXing;
using ZXing.Common;

namespace Camera.MAUI;

public static class AppBuilderExtensions
{
    /// <summary>
    /// Returns the builder unchanged; Camera.MAUI's own extension registers the handlers for its
    /// camera and barcode views, and none of that happens here.
    /// </summary>
    public static MauiAppBuilder UseMauiCameraView(this MauiAppBuilder builder) => builder;
}

public class BarcodeImage : Image
{
    public static readonly BindableProperty BarcodeProperty = Create(nameof(Barcode), typeof(string), null);
    public static readonly BindableProperty BarcodeFormatProperty = Create(nameof(BarcodeFormat), typeof(BarcodeFormat), BarcodeFormat.QR_CODE);
    public static readonly BindableProperty BarcodeWidthProperty = Create(nameof(BarcodeWidth), typeof(int), 400);
    public static readonly BindableProperty BarcodeHeightProperty = Create(nameof(BarcodeHeight), typeof(int), 400);
    public static readonly BindableProperty BarcodeMarginProperty = Create(nameof(BarcodeMargin), typeof(int), 5);
    public static readonly BindableProperty BarcodeForegroundProperty = Create(nameof(BarcodeForeground), typeof(Color), Colors.Black);
    public static readonly BindableProperty BarcodeBackgroundProperty = Create(nameof(BarcodeBackground), typeof(Color), Colors.White);

    public string Barcode { get => (string)GetValue(BarcodeProperty); set => SetValue(BarcodeProperty, value); }
    public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
    public int BarcodeWidth { get => (int)GetValue(BarcodeWidthProperty); set => SetValue(BarcodeWidthProperty, value); }
    public int BarcodeHeight { get => (int)GetValue(BarcodeHeightProperty); set => SetValue(BarcodeHeightProperty, value); }
    public int BarcodeMargin { get => (int)GetValue(BarcodeMarginProperty); set => SetValue(BarcodeMarginProperty, value); }
    public Color BarcodeForeground { get => (Color)GetValue(BarcodeForegroundProperty); set => SetValue(BarcodeForegroundProperty, value); }
    public Color BarcodeBackground { get => (Color)GetValue(BarcodeBackgroundProperty); set => SetValue(BarcodeBackgroundProperty, value); }

    /// <summary>The encoded modules (true = foreground), null while Barcode is empty.</summary>
    public BitMatrix BarcodeMatrix { get; private set; }

    /// <summary>The PNG (RGBA) shown as Source, null while Barcode is empty.</summary>
    public byte[] BarcodePng { get; private set; }

    private static BindableProperty Create(string name, Type type, object defaultValue) =>
        BindableProperty.Create(name, type, typeof(BarcodeImage), defaultValue,
            propertyChanged: (b, o, n) => ((BarcodeImage)b).Refresh());

    private void Refresh()
    {
        if (string.IsNullOrEmpty(Barcode))
        {
            BarcodeMatrix = null;
            BarcodePng = null;
            Source = null;
            return;
        }
        var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = BarcodeMargin };
        BarcodeMatrix = new MultiFormatWriter().encode(Barcode, BarcodeFormat, BarcodeWidth, BarcodeHeight, hints);
        var png = BarcodePng = ToPng(BarcodeMatrix, BarcodeForeground, BarcodeBackground);
        Source = ImageSource.FromStream(() => new MemoryStream(png));
    }

    #region PNG
    private static byte[] ToPng(BitMatrix matrix, Color foreground, Color background)
    {
        int width = matrix.Width, height = matrix.Height;
        var fore = Rgba(foreground);
        var back = Rgba(background);
        var raw = new MemoryStream();
        using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
        {
            for (int y = 0; y < height; y++)
            {
                zlib.WriteByte(0); // filtro "None" en cada fila
                for (int x = 0; x < width; x++)
                    zlib.Write(matrix[x, y] ? fore : back);
            }
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        BigEndian(header, 0, width);
        BigEndian(header, 4, height);
        header[8] = 8; // 8 bits por canal
        header[9] = 6; // RGBA
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static byte[] Rgba(Color color)
    {
        color.ToRgba(out byte r, out byte g, out byte b, out byte a);
        return new[] { r, g, b, a };
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var bytes = new byte[data.Length + 12];
        BigEndian(bytes, 0, data.Length);
        System.Text.Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
        data.CopyTo(bytes, 8);
        BigEndian(bytes, data.Length + 8, (int)Crc32(bytes, 4, data.Length + 4));
        png.Write(bytes);
    }

    private static void BigEndian(byte[] buffer, int offset, int value)
    {
        for (int i = 0; i < 4; i++)
            buffer[offset + i] = (byte)(value >> (24 - 8 * i));
    }

    private static uint Crc32(byte[] buffer, int offset, int count)
    {
        uint crc = 0xFFFFFFFF;
        for (int i = offset; i < offset + count; i++)
        {
            crc ^= buffer[i];
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
    #endregion
}
