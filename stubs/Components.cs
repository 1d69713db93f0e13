// 引擎的替身：代替 Unity 引擎的网格、材质、灯光、相机、粒子、界面组件与输入，只有脚本调用的成员。没有渲染器，这些组件只保存数值。
using System.Linq;

namespace UnityEngine {

    public class Mesh : Object {
    }

    public class Material : Object {
        public Color color = new Color(1, 1, 1, 1);     //颜色
        [System.NonSerialized] internal MeshRenderer owner; //独占此材质的渲染器

        public Material() { }

        public Material(Material source) {
            name = source.name;
            color = source.color;
        }
    }

    public class MeshFilter : Component {
        public Mesh mesh;       //网格
    }

    public class MeshRenderer : Component {
        private Material shared;    //赋予的材质

        /// <summary>
        /// 读取时给此渲染器一份自己的材质副本，改颜色不影响别的渲染器
        /// </summary>
        public Material material {
            // Unity names the copy with an (Instance) suffix; here it keeps the source name.
            get {
                if (shared != null && shared.owner != this)
                    shared = new Material(shared) { owner = this };
                return shared;
            }
            set { shared = value; }
        }
    }

    public class Light : Component {
        public float range = 10;                        //照射范围
        public Color color = new Color(1, 1, 1, 1);     //颜色
        public float intensity = 1;                     //强度
    }

    /// <summary>
    /// Unity takes an enabled camera tagged MainCamera; main here takes the first active object
    /// with any Camera.
    /// </summary>
    public class Camera : Component {
        public Color backgroundColor;   //背景颜色，即天空

        /// <summary>
        /// 场景中第一个激活的相机
        /// </summary>
        public static Camera main { get { return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }    //是否在播放

        public void Play() {
            isPlaying = true;
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;    //界面位置
    }

    public static class Input {
        internal static bool tapped;    //本帧按下

        public static bool GetMouseButtonDown(int button) {
            return button == 0 && tapped;
        }

        /// <summary>
        /// 宿主程序调用：下一帧里左键按下
        /// </summary>
        public static void Tap() {
            tapped = true;
        }
    }
}

namespace UnityEngine.UI {

    public class Text : Component {
        public string text;     //显示的文字
    }
}
