// Stand-in of the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Nothing is drawn; Engine.cs runs the scripts' messages, coroutines and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

        public override int GetHashCode() => base.GetHashCode();
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Engine.Attach(this, new Transform());
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => m_Active;

        public bool activeInHierarchy => m_Active && !m_Destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == m_Active)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.HierarchyChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        internal Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null)
                {
                    AddComponent(r.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                Engine.Wake(mb);
            }
            return c;
        }

        /// <summary>
        /// Calls the named method on each script of this object, as NGUI's camera does for a tap, or
        /// with the value, as it does for a drag's delta.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Engine.Call(mb, methodName, value == null ? new object[0] : new[] { value });
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get => m_GameObject.name;
            set => m_GameObject.name = value;
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    /// <summary>
    /// Position and scale only; the stand-in has no rotation.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// The stub enumerates a copy of the child list, so moving or removing children inside a
        /// foreach still visits every one. Unity's enumerator reads the live list by index, so
        /// children moved out during the loop can be skipped.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Vector3 lossyScale => m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition);
            set => localPosition = m_Parent is null ? value : Vector3.Unscale(value - m_Parent.position, m_Parent.lossyScale);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            Reparent(newParent);
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.HierarchyChanged(gameObject, was);
        }

        internal void Reparent(Transform newParent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
        }
    }
}
