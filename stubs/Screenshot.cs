// 引擎的替身：代替 Unity 引擎截屏用到的贴图、屏幕、应用路径与帧末等待。没有渲染器，读到的画面是用相机背景色清空的一帧；PNG 由 SkiaSharp 编码。
using System.IO;
using SkiaSharp;

namespace UnityEngine {

    public enum TextureFormat { RGB24 }

    public struct Rect {
        public float x, y, width, height;   //位置与大小

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed 720 by 1280 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }      //屏幕宽
        public static int height { get { return 1280; } }    //屏幕高
    }

    public static class Application {
        /// <summary>
        /// 系统临时目录下的缓存文件夹，没有就创建
        /// </summary>
        public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Game")).FullName; } }
    }

    public sealed class WaitForEndOfFrame {
    }

    public class Texture2D : Object {
        private SKBitmap bitmap;    //像素

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
            // Format and mipChain are ignored: always opaque RGBA8888, where Unity allocates the
            // requested format.
            bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque);
        }

        /// <summary>
        /// 从当前画面读取source区域到(destX, destY)；画面是用主相机背景色清空的一帧
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) {
            Color c = Camera.main.backgroundColor;
            using (SKCanvas canvas = new SKCanvas(bitmap))
            using (SKPaint paint = new SKPaint { Color = new SKColor((byte)(c.r * 255 + 0.5f), (byte)(c.g * 255 + 0.5f), (byte)(c.b * 255 + 0.5f)) })
                canvas.DrawRect(destX, destY, source.width, source.height, paint);
        }

        /// <summary>
        /// 没有显卡，像素已在内存中，无需上传
        /// </summary>
        public void Apply() {
        }

        public byte[] EncodeToPNG() {
            using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                return data.ToArray();
        }
    }
}
