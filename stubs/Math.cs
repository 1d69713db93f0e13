// 引擎的替身：代替 Unity 引擎的向量、颜色、旋转、数学、随机数与帧时间，只有脚本调用的成员。
using System;
using System.Globalization;

namespace UnityEngine {

    public struct Vector2 {
        public float x;     //横
        public float y;     //纵

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
            t = Math.Clamp(t, 0, 1);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static float Distance(Vector2 a, Vector2 b) {
            return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }
    }

    public struct Vector3 {
        public float x;     //横
        public float y;     //高
        public float z;     //纵深

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }

        /// <summary>
        /// 向目标直线移动最多maxDelta，足够近时正好落在目标上
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDelta || m == 0 ? target : current + d * (maxDelta / m);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Math.Clamp(t, 0, 1);
        }

        public bool Equals(Vector3 other) { return x == other.x && y == other.y && z == other.z; }
        public override bool Equals(object other) { return other is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Vector4 {
        public float x, y, z, w;    //四个分量

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static float Distance(Vector4 a, Vector4 b) {
            return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) + (a.w - b.w) * (a.w - b.w));
        }

        /// <summary>
        /// 向目标直线移动最多maxDelta，足够近时正好落在目标上
        /// </summary>
        public static Vector4 MoveTowards(Vector4 current, Vector4 target, float maxDelta) {
            float m = Distance(current, target);
            if (m <= maxDelta || m == 0)
                return target;
            float k = maxDelta / m;
            return new Vector4(current.x + (target.x - current.x) * k, current.y + (target.y - current.y) * k,
                current.z + (target.z - current.z) * k, current.w + (target.w - current.w) * k);
        }
    }

    public struct Color {
        public float r, g, b, a;    //红绿蓝与透明度

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
    }

    public struct Quaternion {
        public float x, y, z, w;    //四元数分量

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>
        /// 欧拉角（度）转旋转，依次绕z、x、y轴
        /// </summary>
        public static Quaternion Euler(Vector3 euler) {
            float hx = euler.x * MathF.PI / 360, hy = euler.y * MathF.PI / 360, hz = euler.z * MathF.PI / 360;
            float cx = MathF.Cos(hx), sx = MathF.Sin(hx), cy = MathF.Cos(hy), sy = MathF.Sin(hy), cz = MathF.Cos(hz), sz = MathF.Sin(hz);
            return new Quaternion(cy * sx * cz + cx * sy * sz, cx * sy * cz - cy * sx * sz, cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
        }
    }

    public static class Mathf {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public static class Random {
        static System.Random random = new System.Random();  //随机源

        /// <summary>
        /// 整数：不含最大值
        /// </summary>
        public static int Range(int min, int max) { return random.Next(min, max); }

        /// <summary>
        /// 小数：含最大值
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * (random.Next(16777217) / 16777216f); }
    }

    public static class Time {
        /// <summary>
        /// Here deltaTime is exactly what the host passes to Engine.Step, with no clock; in Unity
        /// it is the measured frame time.
        /// </summary>
        public static float deltaTime { get; internal set; }    //上一帧的时长
    }
}
