// Stand-in for the core of the Unity engine (plain: no renderer, no physics, no editor): objects and
// components, messages by name, coroutines, the serializer's part (no null serialized fields, Instantiate
// copies), Destroy at the end of the frame, time, input, application, screen, player prefs, and the
// player loop, which the start and the tests drive through EngineHost (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        private string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        /// <summary>
        /// A runtime hash code, which need not be distinct between objects, unlike Unity's instance
        /// IDs.
        /// </summary>
        public int GetInstanceID() { return RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Uses the short type name ("Cube (GameObject)"), where Unity prints the full one ("Cube
        /// (UnityEngine.GameObject)").
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && mDestroyed; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }

        public static void Destroy(Object obj, float t = 0f)
        {
            // Queued objects are removed at the end of EngineHost.Frame, after rendering and
            // end-of-frame coroutines; Unity destroys them after the Update loop and before
            // rendering.
            if (!IsNull(obj)) EngineHost.kDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.kObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.mComponents.OfType<T>().Concat(go is T g ? new[] { g } : new T[0])).ToArray();
        }

        internal object CloneMembers() { return MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        private Transform mTransform;

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
            EngineHost.kObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        /// <summary>
        /// Any string is accepted here, while Unity rejects a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy { get { return mActiveSelf && !mDestroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string value) { return tag == value; }

        private void Attach(Transform transform)
        {
            if (mTransform != null)
            {
                transform.Replace(mTransform);
                mComponents[0] = transform;
            }
            else mComponents.Add(transform);
            transform.mGameObject = this;
            mTransform = transform;
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (was != activeInHierarchy) ActiveChanged(!was);
        }

        internal void ActiveChanged(bool active)
        {
            foreach (Component component in mComponents.ToArray())
            {
                if (!(component is MonoBehaviour behaviour) || component.mDestroyed) continue;
                if (active)
                {
                    if (!activeInHierarchy) return;
                    if (!behaviour.mAwake)
                    {
                        behaviour.mAwake = true;
                        EngineHost.Send(behaviour, "Awake");
                    }
                    if (behaviour.enabled && activeInHierarchy) EngineHost.Send(behaviour, "OnEnable");
                }
                else
                {
                    if (behaviour.mAwake && behaviour.enabled) EngineHost.Send(behaviour, "OnDisable");
                    EngineHost.StopCoroutines(behaviour);
                }
            }
            foreach (Transform child in mTransform.mChildren.ToArray())
            {
                if (child.gameObject.mActiveSelf && (!active || activeInHierarchy)) child.gameObject.ActiveChanged(active);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required == typeof(RectTransform) && !(mTransform is RectTransform)) Attach(new RectTransform());
                    else if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type)) return mTransform;
            Component component = (Component)Activator.CreateInstance(type, true);
            component.mGameObject = this;
            Serializer.Fill(component, 0);
            mComponents.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.mAwake = true;
                EngineHost.Send(behaviour, "Awake");
                if (behaviour.enabled && activeInHierarchy && !behaviour.mDestroyed) EngineHost.Send(behaviour, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return mComponents.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return mComponents.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(mComponents.OfType<T>());
            foreach (Transform child in mTransform.mChildren) child.gameObject.CollectInChildren(result, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, whereas Unity's GetComponentInParent skips
            // inactive GameObjects by default.
            for (Transform t = mTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal void CallMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in mComponents.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.enabled && !behaviour.mDestroyed) EngineHost.Send(behaviour, methodName);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        public bool CompareTag(string value) { return mGameObject.CompareTag(value); }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour behaviour && behaviour.mAwake && gameObject.activeInHierarchy) EngineHost.Send(behaviour, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && !mDestroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwake;
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            EngineHost.kCoroutines.Add(coroutine);
            coroutine.Step();
            // A routine that finishes within its first step gives null here, while Unity returns a
            // Coroutine object.
            return coroutine.mDone ? null : coroutine;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        private Vector3 mLocalPosition;
        private Quaternion mLocalRotation = Quaternion.identity;
        private Vector3 mLocalScale = Vector3.one;

        internal virtual void CopyLocal(Transform other)
        {
            mLocalPosition = other.mLocalPosition;
            mLocalRotation = other.mLocalRotation;
            mLocalScale = other.mLocalScale;
        }

        // Takes the place of other in the hierarchy (a Transform swapped for a RectTransform).
        internal void Replace(Transform other)
        {
            CopyLocal(other);
            mParent = other.mParent;
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(other)] = this;
            foreach (Transform child in other.mChildren)
            {
                child.mParent = this;
                mChildren.Add(child);
            }
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// The scales are multiplied axis by axis, ignoring rotation between levels. Unity's
        /// lossyScale reflects the skew a rotated child gets under an unevenly scaled parent.
        /// </summary>
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return mParent; } set { SetParent(value); } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, point);
            return mParent == null ? inParent : mParent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = mParent == null ? point : mParent.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(mLocalRotation) * (inParent - mLocalPosition);
            return new Vector3(Divide(local.x, mLocalScale.x), Divide(local.y, mLocalScale.y), Divide(local.z, mLocalScale.z));
        }

        private static float Divide(float value, float by) { return by == 0 ? 0 : value / by; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = parent;
            if (parent != null) parent.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                mLocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy) gameObject.ActiveChanged(!wasActive);
        }

        // Turns about axis in local space.
        public void Rotate(Vector3 axis, float angle)
        {
            mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Anchors always stay at the centre, since no setter for them is offered, so rect is
        /// sizeDelta alone.
        /// </summary>
        private Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 mPivot = new Vector2(0.5f, 0.5f);
        private Vector2 mSizeDelta = new Vector2(100, 100);

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform rect)
            {
                mAnchorMin = rect.mAnchorMin;
                mAnchorMax = rect.mAnchorMax;
                mPivot = rect.mPivot;
                mSizeDelta = rect.mSizeDelta;
            }
        }

        public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }

        /// <summary>
        /// A RectTransform without a RectTransform parent takes its size only from sizeDelta; Unity
        /// sizes a screen-space Canvas to the screen itself.
        /// </summary>
        private Rect ParentRect { get { return mParent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                Vector2 anchor = new Vector2(Mathf.Lerp(mAnchorMin.x, mAnchorMax.x, mPivot.x), Mathf.Lerp(mAnchorMin.y, mAnchorMax.y, mPivot.y));
                return parentRect.position + Vector2.Scale(parentRect.size, anchor);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { localPosition = new Vector3(value.x + AnchorReference.x, value.y + AnchorReference.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, mAnchorMax - mAnchorMin) + mSizeDelta;
                return new Rect(-mPivot.x * size.x, -mPivot.y * size.y, size.x, size.y);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float mUntil;

        public WaitForSecondsRealtime(float time) { mUntil = Time.unscaledTime + time; }

        public override bool keepWaiting { get { return Time.unscaledTime < mUntil; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal bool mDone;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWait;
        private float mResumeAt;
        private int mFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mStack.Push(routine);
        }

        // Whether the coroutine may go on in this phase of the frame (endOfFrame: after rendering).
        internal bool Ready(bool endOfFrame)
        {
            if (mWait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || mFrame == Time.frameCount) return false;
            if (mWait is WaitForSeconds) return Time.time >= mResumeAt;
            if (mWait is Coroutine other) return other.mDone;
            return true;
        }

        internal void Step()
        {
            while (!mDone && mStack.Count > 0)
            {
                IEnumerator top = mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    mStack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    mStack.Push(nested);
                    continue;
                }
                mWait = current;
                mFrame = Time.frameCount;
                if (current is WaitForSeconds wait) mResumeAt = Time.time + wait.mSeconds;
                return;
            }
            mDone = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> kKeysDown = new HashSet<KeyCode>();
        internal static readonly bool[] kMouse = new bool[3], kMousePrevious = new bool[3];
        internal static Touch[] kTouches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])kTouches.Clone(); } }

        /// <summary>
        /// A key counts as down only during the frame after PressKey, and this stub has no held-key
        /// state.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return kKeysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return kMouse[button]; }
        public static bool GetMouseButtonDown(int button) { return kMouse[button] && !kMousePrevious[button]; }
        public static bool GetMouseButtonUp(int button) { return !kMouse[button] && kMousePrevious[button]; }
        public static Touch GetTouch(int index) { return kTouches[index]; }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A folder under the run's DataFolder, not the platform location Unity uses.
        /// </summary>
        public static string persistentDataPath { get { return EngineHost.Folder("persistent"); } }
        public static string dataPath { get { return EngineHost.Folder("Data"); } }

        /// <summary>
        /// Saves prefs and sets a flag, then returns to the caller; no OnApplicationQuit is sent. A
        /// Unity player sends it and stops running.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 420;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> kValues;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (kValues == null)
                {
                    kValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) kValues[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return kValues;
            }
        }

        internal static void Forget() { kValues = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            EngineHost.Errors.Add(message + "");
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) { LogError(exception); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height = 8) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    // The serializer's part: fills null serialized fields as Unity never hands a script one, and copies
    // serialized values for Instantiate.
    internal static class Serializer
    {
        private static bool IsEngine(Type type) { return type.Assembly == typeof(Object).Assembly; }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return field;
            }
        }

        internal static void Fill(object target, int depth)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                if (!IsSerialized(field)) continue;
                object value = field.GetValue(target);
                if (value == null) field.SetValue(target, value = Create(field.FieldType));
                // Nested serializable classes are filled only to depth 7, while Unity's serializer
                // goes down to 10 levels.
                if (value != null && depth < 7 && IsSerializableClass(value.GetType())) Fill(value, depth + 1);
            }
        }

        private static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!IsSerializableClass(type)) return null;
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in Fields(source.GetType()))
            {
                if (IsEngine(field.DeclaringType) || IsSerialized(field)) field.SetValue(target, Copy(field.GetValue(source), map, depth));
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object unityObject) return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is Delegate function)
            {
                // Listeners added through AddListener are carried into the copy and rebound to the
                // copied objects. Unity's Instantiate copies only persistent listeners.
                return Delegate.Combine(function.GetInvocationList().Select(d => d.Target is Object o && map.ContainsKey(o) ? Delegate.CreateDelegate(d.GetType(), map[o], d.Method) : d).ToArray());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(Copy(item, map, depth));
                return copy;
            }
            if (depth < 7 && (IsSerializableClass(type) || IsEngine(type)) && type.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, Copy(field.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = (Object)original.CloneMembers();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component component && !(component is Transform)) Serializer.CopyFields(component, pair.Value, map, 0);
            }
            copy.name = source.name + "(Clone)";
            Transform transform = copy.transform;
            if (parent != null) transform.SetParent(parent, false);
            if (place)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            else if (parent == null)
            {
                transform.localPosition = source.transform.position;
                transform.localRotation = source.transform.rotation;
            }
            if (copy.activeInHierarchy) copy.ActiveChanged(true);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.mActiveSelf = source.mActiveSelf;
            copy.tag = source.tag;
            copy.transform.CopyLocal(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.mComponents.Skip(1))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.mGameObject = copy;
                if (component is Behaviour behaviour) ((Behaviour)clone).mEnabled = behaviour.mEnabled;
                copy.mComponents.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.mChildren)
            {
                Transform childCopy = CopyHierarchy(child.gameObject, map).transform;
                childCopy.mParent = copy.transform;
                copy.transform.mChildren.Add(childCopy);
            }
            return copy;
        }
    }

    // The host's part (not a Unity API): one world per process, run frame by frame as Unity's player loop does.
    public static class EngineHost
    {
        internal static readonly List<GameObject> kObjects = new List<GameObject>();
        internal static readonly List<Coroutine> kCoroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> kDestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> kMessages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static string kFolder;

        // Errors and exceptions logged since the last Reset.
        public static readonly List<string> Errors = new List<string>();

        public static bool QuitRequested { get; internal set; }

        // The folder the run writes to (persistentDataPath, dataPath and Screenshots/ lie under it).
        public static string DataFolder { get { return kFolder ?? (kFolder = Path.Combine(Directory.GetCurrentDirectory(), "run")); } }

        internal static string Folder(string name)
        {
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        // A fresh world: no objects (the old ones read as destroyed, as after a scene unload), time at 0,
        // no input, player prefs read again from dataFolder.
        public static void Reset(string dataFolder = null)
        {
            foreach (GameObject old in kObjects) foreach (Object part in old.mComponents.Append<Object>(old)) part.mDestroyed = true;
            kObjects.Clear();
            kCoroutines.Clear();
            kDestroyQueue.Clear();
            Errors.Clear();
            kFolder = dataFolder;
            QuitRequested = false;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.kKeysDown.Clear();
            Input.kTouches = new Touch[0];
            Array.Clear(Input.kMouse, 0, 3);
            Array.Clear(Input.kMousePrevious, 0, 3);
            Input.mousePosition = Vector3.zero;
            Application.isEditor = false;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.targetFrameRate = -1;
            SetScreen(1080, 1920, 420);
            PlayerPrefs.Forget();
            RenderTexture.active = null;
            DG.Tweening.TweenUpdater.Reset();
        }

        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }

        // Input for the next frame: a key that goes down, the mouse, the touches of that frame.
        public static void PressKey(KeyCode key) { Input.kKeysDown.Add(key); }

        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.kMouse[0] = pressed;
        }

        public static void SetTouches(params Touch[] touches) { Input.kTouches = touches; }

        // Runs frames at Application.targetFrameRate (60 when unset) for the given seconds of game time.
        public static void Run(float seconds)
        {
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            for (int i = Mathf.Max(1, Mathf.RoundToInt(seconds * rate)); i > 0 && !QuitRequested; i--) Frame(1f / rate);
        }

        // One frame of the player loop, lasting the given seconds.
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.mStarted && behaviour.isActiveAndEnabled)
                {
                    behaviour.mStarted = true;
                    Send(behaviour, "Start");
                }
            }
            Call("Update");
            DG.Tweening.TweenUpdater.Tick();
            RunCoroutines(false);
            Call("LateUpdate");
            Camera.RenderAll();
            RunCoroutines(true);
            foreach (KeyValuePair<Object, float> entry in kDestroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                kDestroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
            Input.kKeysDown.Clear();
            Input.kTouches = new Touch[0];
            Array.Copy(Input.kMouse, Input.kMousePrevious, 3);
        }

        private static List<MonoBehaviour> Behaviours() { return kObjects.ToArray().SelectMany(go => go.mComponents.OfType<MonoBehaviour>()).ToList(); }

        private static void Call(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.mStarted && behaviour.isActiveAndEnabled) Send(behaviour, message);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in kCoroutines.ToArray())
            {
                if (!coroutine.mDone && coroutine.Ready(endOfFrame)) coroutine.Step();
            }
            kCoroutines.RemoveAll(c => c.mDone);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in kCoroutines)
            {
                if (coroutine.mOwner == (object)owner) coroutine.mDone = true;
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(behaviour.GetType(), message);
            if (!kMessages.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = key.Key; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                kMessages[key] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(behaviour, null) is IEnumerator routine) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNull(target)) return;
            if (target is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy) gameObject.ActiveChanged(false);
                foreach (Transform child in gameObject.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
                foreach (Component component in gameObject.mComponents.ToArray()) DestroyNow(component);
                gameObject.transform.mParent?.mChildren.Remove(gameObject.transform);
                kObjects.Remove(gameObject);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (behaviour.mAwake && behaviour.enabled && component.gameObject.activeInHierarchy) Send(behaviour, "OnDisable");
                    StopCoroutines(behaviour);
                    if (behaviour.mAwake) Send(behaviour, "OnDestroy");
                }
                if (!(component is Transform)) component.gameObject.mComponents.Remove(component);
            }
            target.mDestroyed = true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> mListeners = new List<Delegate>();

        public void RemoveAllListeners() { mListeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void Invoke() { foreach (UnityAction listener in mListeners.ToArray()) listener(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> listener in mListeners.ToArray()) listener(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { mListeners.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> listener in mListeners.ToArray()) listener(arg0, arg1); }
    }
}
