// Stand-in for Unity's objects, game objects and components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            Copy(root, null, copies);
            // Only public instance fields not marked NonSerialized are copied, and they are copied
            // from the type down to Component. Unity also copies private fields marked with
            // SerializeField.
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (!field.IsDefined(typeof(NonSerializedAttribute)))
                        {
                            object value = field.GetValue(pair.Key);
                            field.SetValue(pair.Value, value is Object o && copies.ContainsKey(o) ? copies[o] : value);
                        }
            ((GameObject)copies[root]).active = true;
            return copies[original];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform transform = ((copy as GameObject) ?? ((Component)copy).gameObject).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        private static void Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            // Every copied object in the tree gets "(Clone)" added to its name. In Unity only the
            // root copy is renamed.
            var copy = new GameObject(original.name + "(Clone)") { layer = original.layer, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Skip(1))
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform, copies);
        }

        /// <summary>
        /// This stub destroys the object at once: messages go out, and the object counts as
        /// destroyed as soon as the call returns. Unity waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            GameObject root = obj as GameObject;
            List<GameObject> tree = root is null ? new List<GameObject>() : root.Tree().ToList();
            List<Component> components = root is null ? new List<Component> { (Component)obj } : tree.SelectMany(g => g.components).ToList();
            foreach (string message in new[] { "OnDisable", "OnDestroy" })
                foreach (Component component in components.Where(c => c.awake))
                    PlayerLoop.Send(component, message);
            components.ForEach(c => c.destroyed = true);
            tree.ForEach(g => { g.destroyed = true; PlayerLoop.objects.Remove(g); });
            if (root is null)
                ((Component)obj).gameObject.components.Remove((Component)obj);
            else
                root.transform.parent = null;
        }

        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).persistent = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        public int layer;
        public bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType))
                    AddComponent(required.type);
            return Attach((Component)Activator.CreateInstance(type));
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject g in Tree())
                g.active = state;
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));
    }

    public class Component : Object
    {
        internal bool awake;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public NetworkView networkView => GetComponent<NetworkView>();
        public override string name => gameObject.name;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation;

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(0, 0, value.z); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(0, 0, value.z); }
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class RPC : Attribute
    {
    }
}
