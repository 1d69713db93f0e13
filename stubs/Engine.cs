// 引擎的替身：代替 Unity 引擎中游戏脚本用到的对象、层级与帧循环，只有脚本调用的成员。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;                         //名字
        [NonSerialized] internal bool destroyed;    //已销毁，与null相等

        public static bool operator ==(Object a, Object b) { return ReferenceEquals(Alive(a), Alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        static Object Alive(Object o) { return o is null || o.destroyed ? null : o; }

        /// <summary>
        /// 克隆物体及其子物体和组件，放在世界坐标position处
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = CloneTree(src, map, pairs);
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            copy.name = src.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)map[original];
        }

        /// <summary>
        /// 销毁物体，连同子物体一起退出帧循环
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj is GameObject gb)
                gb.transform.SetParent(null);
            obj.Kill();
        }

        internal virtual void Kill() {
            destroyed = true;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs) {
            GameObject copy = new GameObject(src.name);
            copy.SetActive(src.activeSelf);
            map[src] = copy;
            foreach (Component c in src.components) {
                Component cc = c.GetType() == typeof(Transform) ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType()));
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in src.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            return copy;
        }

        // 脚本只复制公有字段，私有字段保持新实例的值；引擎自带组件复制全部序列化字段
        static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
            bool builtIn = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || builtIn))
                        continue;
                    object value = f.GetValue(from);
                    if (value is Array array) {
                        Array arr = (Array)array.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            arr.SetValue(Map(arr.GetValue(i), map), i);
                        value = arr;
                    }
                    f.SetValue(to, Map(value, map));
                }
            }
        }

        static object Map(object value, Dictionary<object, object> map) {
            return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
        }
    }

    public class Component : Object {
        [NonSerialized] internal GameObject owner;    //所在物体

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    }

    public class MonoBehaviour : Component {
        [NonSerialized] internal bool started;        //Start已调用

        /// <summary>
        /// 运行协程到第一个yield，之后在帧末继续
        /// </summary>
        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext())
                Engine.coroutines.Add(routine);
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>(); //组件，按添加顺序
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name) {
            this.name = name;
            Engine.objects.Add(this);
            Attach(new Transform());
        }

        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            return (T)Attach(new T());
        }

        // RectTransform顶替原来的Transform
        internal Component Attach(Component c) {
            if (c is Transform t) {
                components.Remove(transform);
                transform = t;
            }
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                Engine.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// 深度优先，只找激活的物体
        /// </summary>
        public T GetComponentInChildren<T>() {
            if (!activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            return found;
        }

        internal override void Kill() {
            base.Kill();
            foreach (Component c in components)
                c.Kill();
            foreach (Transform child in transform.children)
                child.gameObject.Kill();
        }
    }

    public class Transform : Component {
        [field: NonSerialized] public Transform parent { get; private set; }         //父物体
        [NonSerialized] internal List<Transform> children = new List<Transform>();  //子物体
        public Vector3 localPosition;                       //相对父物体的位置
        public Quaternion rotation = Quaternion.identity;   //旋转，只保存不参与计算
        public Vector3 localScale = new Vector3(1, 1, 1);   //缩放，只保存不参与计算

        // 没有渲染，世界位置只是父物体的世界位置加上本地位置
        public Vector3 position {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform p, bool worldPositionStays = true) {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    /// <summary>
    /// 宿主程序驱动的帧循环和场景
    /// </summary>
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();          //场景中的物体，按创建顺序
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); //脚本，按创建顺序
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();     //等待帧末的协程

        /// <summary>
        /// 场景中未销毁的物体
        /// </summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed); } }

        /// <summary>
        /// 清空场景，从空场景开始
        /// </summary>
        public static void Clear() {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            Input.tapped = false;
        }

        /// <summary>
        /// 走一帧：先调用新脚本的Start，再按创建顺序调用Update，最后在帧末继续协程
        /// </summary>
        public static void Step(float deltaTime) {
            Time.deltaTime = deltaTime;
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] now = behaviours.ToArray();
            foreach (MonoBehaviour b in now) {
                if (Runs(b) && !b.started) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // Creation order here; Unity gives no fixed order between scripts unless one is set.
            foreach (MonoBehaviour b in now) {
                if (Runs(b) && b.started)
                    Call(b, "Update");
            }
            // Every waiting coroutine resumes once per frame whatever it yielded, even if its
            // object was destroyed or deactivated; Unity honors waits such as WaitForSeconds and
            // stops coroutines of destroyed or inactive objects.
            IEnumerator[] waiting = coroutines.ToArray();
            coroutines.Clear();
            foreach (IEnumerator routine in waiting) {
                if (routine.MoveNext())
                    coroutines.Add(routine);
            }
            Input.tapped = false;
        }

        static bool Runs(MonoBehaviour b) {
            return !b.destroyed && b.gameObject.activeInHierarchy;
        }

        static void Call(MonoBehaviour b, string method) {
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
