// Stand-in of the Unity engine's player loop: it calls the scripts' messages by name, runs their
// coroutines, carries out Destroy and clones objects for Instantiate. The host drives it with
// Engine.Frame(deltaTime); nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal bool done;
    }

    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int frameCount;

        /// <summary>
        /// Runs one frame: Start once and Update on each live script, then the coroutines that are
        /// due, then those waiting for the end of the frame, then the Destroy calls that are due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in behaviours.ToArray())
            {
                if (!b.m_Started && IsLive(b))
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.m_Started && IsLive(b))
                {
                    Call(b, "Update");
                }
            }
            // No LateUpdate, FixedUpdate or OnGUI is ever called in this stub, whereas Unity calls
            // LateUpdate each frame after Update and after these coroutines have resumed.
            foreach (var c in coroutines.ToArray())
            {
                bool due = c.wait is WaitForSeconds ? Time.time >= c.resumeAt - 1e-5f : c.wait is null || !(c.wait is YieldInstruction);
                if (!c.done && due && frameCount > c.waitFrame)
                {
                    Step(c);
                }
            }
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && c.wait is WaitForEndOfFrame)
                {
                    Step(c);
                }
            }
            foreach (var d in pendingDestroy.ToArray())
            {
                if (Time.time >= d.at - 1e-5f)
                {
                    pendingDestroy.Remove(d);
                    DestroyNow(d.obj);
                }
            }
        }

        private static bool IsLive(MonoBehaviour b) => !b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Calls the method of that name that takes these arguments, private or not, as Unity calls its
        /// messages.
        /// An exception is logged and the frame goes on, as in Unity.
        /// </summary>
        internal static void Call(MonoBehaviour target, string name, params object[] args)
        {
            var method = FindMethod(target.GetType(), name, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int arity = 0)
        {
            if (!methods.TryGetValue((type, name, arity), out var found))
            {
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arity);
                }
                methods[(type, name, arity)] = found;
            }
            return found;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
        }

        /// <summary>
        /// Awake once, then OnEnable when the script is enabled.
        /// </summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable");
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy != wasActive)
            {
                SetLive(go, !wasActive);
            }
        }

        private static void SetLive(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (on)
                    {
                        Wake(mb);
                    }
                    else
                    {
                        if (mb.m_Enabled)
                        {
                            Call(mb, "OnDisable");
                        }
                        StopAllCoroutines(mb);
                    }
                }
            }
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Active)
                {
                    SetLive(child.gameObject, on);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogErrorFormat("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name);
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>
        /// Runs the routine to its next yield and notes what it waits for.
        /// </summary>
        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            c.wait = c.routine.Current is IEnumerator nested ? StartCoroutine(c.owner, nested) : c.routine.Current;
            c.waitFrame = frameCount;
            if (c.wait is WaitForSeconds w)
            {
                c.resumeAt = Time.time + w.seconds;
            }
            if (c.wait is Coroutine child && child.done)
            {
                Step(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var parent in coroutines.Where(p => p.wait == c).ToArray())
            {
                Step(parent);
            }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null)
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner).ToArray())
            {
                StopCoroutine(c);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!(obj is null))
            {
                pendingDestroy.Add((obj, Time.time + delay));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    SetLive(go, false);
                }
                go.transform.Reparent(null);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_Enabled && mb.gameObject.activeInHierarchy)
                    {
                        Call(mb, "OnDisable");
                    }
                    Release(mb);
                }
                // A Transform is removed here like any other component, whereas Unity refuses to
                // destroy a Transform and logs an error instead.
                c.gameObject.components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    Release(mb);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        private static void Release(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            behaviours.Remove(mb);
            if (mb.m_Awoken)
            {
                Call(mb, "OnDestroy");
            }
        }

        /// <summary>
        /// Instantiate: the object's whole tree with new components whose serialised fields are
        /// copied, references inside the tree pointed at their clones.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            // Only a GameObject or a Component can be cloned here, because any other Object, such
            // as a Material, fails this cast, whereas Unity's Instantiate copies it.
            var root = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(root, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, from.GetType(), map);
                    if (from is Behaviour b)
                    {
                        ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    }
                }
            }
            clone.transform.Reparent(parent);
            if (clone.activeInHierarchy)
            {
                SetLive(clone, true);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, m_Active = source.m_Active };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.Reparent(go.transform);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);

        private static bool IsSerializable(Type t)
        {
            // Arrays and Lists nested in one another pass this check and are copied, whereas
            // Unity's serializer skips such fields.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field of a serialisable class type stays null in the clone, whereas
                // Unity's serializer cannot store null for such classes and gives the clone a new
                // instance.
                case null:
                case string _:
                case ValueType _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                default:
                    var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                    CopyFields(value, copy, value.GetType(), map);
                    return copy;
            }
        }
    }
}
