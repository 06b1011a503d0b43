/*
 * Builds the WPF images the screens show: a Base64 head image, a packaged image by pack URI, and a
 * QR code drawn from a pay text with QRCoder. The images are frozen, so any thread may use them.
 */
using QRCoder;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorlaVex.Tool.Utils
{
    public static class ImageSourceHelper
    {
        /// <summary>
        /// Base64图片转ImageSource，null、空或无法解码时返回null
        /// </summary>
        public static ImageSource Base64ToImageSource(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            try
            {
                return BytesToImageSource(Convert.FromBase64String(base64));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据pack Uri获取图片
        /// </summary>
        public static ImageSource GetBitImageSource(string packUri)
        {
            var bitmap = new BitmapImage(new Uri(packUri, UriKind.RelativeOrAbsolute));
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// 将支付文本（链接）绘制为二维码图片
        /// </summary>
        public static ImageSource QRcodeStrToImageSource(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            {
                return BytesToImageSource(new PngByteQRCode(data).GetGraphic(10));
            }
        }

        private static ImageSource BytesToImageSource(byte[] bytes)
        {
            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(bytes))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            bitmap.Freeze();
            return bitmap;
        }
    }
}
