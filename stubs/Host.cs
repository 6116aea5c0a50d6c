// Host side of the engine stand-in: what the engine's scene loader, editor, player loop and input system do.
// Host is what the example and the tests call to build objects, set serialized fields, run frames and send
// input; World is the frame loop behind it (life cycle, coroutines, tweens, audio, animation, destroys and
// scene loads, in that order within a frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public enum Pointer { Down, Up, Enter, Exit, BeginDrag, Drag, EndDrag }

    public static class Host
    {
        public static bool QuitRequested;
        public static bool MicrophoneAuthorized = true;
        public static float[] MicrophoneSamples = new float[0];
        public static readonly List<string> GuiBoxes = new List<string>();
        public static string ActiveScene { get { return World.activeScene; } }

        /// <summary>Registers what builds a scene's objects when that scene loads.</summary>
        public static void RegisterScene(string name, Action build) { World.scenes[name] = build; }

        /// <summary>Empties the world: objects, coroutines, tweens, scenes, input and host flags.</summary>
        public static void Clear()
        {
            foreach (var go in World.objects) { go.destroyed = true; go.components.ForEach(c => c.destroyed = true); }
            World.objects.Clear();
            World.destroyQueue.Clear();
            World.coroutines.Clear();
            World.scenes.Clear();
            Tween.all.Clear();
            World.activeScene = "";
            World.pendingScene = null;
            World.pendingLoad = null;
            Input.keysDown.Clear();
            Input.mouseUps.Clear();
            Input.mousePosition = Vector3.zero;
            GuiBoxes.Clear();
            QuitRequested = false;
            MicrophoneAuthorized = true;
            MicrophoneSamples = new float[0];
            EventSystem.current = new EventSystem();
            Time.time = 0;
            World.lastFrame = World.clock.Elapsed.TotalSeconds - 1 / 60.0;
        }

        public static void Frame() { World.Frame(); }
        public static void Frames(int count) { for (int i = 0; i < count; i++) World.Frame(); }
        public static void RunFor(float seconds)
        {
            double end = World.clock.Elapsed.TotalSeconds + seconds;
            while (World.clock.Elapsed.TotalSeconds < end) World.Frame();
        }
        /// <summary>Runs frames until the condition holds; false when the timeout passes first.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            double end = World.clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (World.clock.Elapsed.TotalSeconds > end) return false;
                World.Frame();
            }
            return true;
        }

        /// <summary>Sets a field by name, private ones included, as the scene loader sets serialized fields.</summary>
        public static void Set(object target, string field, object value) { World.FindField(target.GetType(), field).SetValue(target, value); }
        public static T Get<T>(object target, string field) { return (T)World.FindField(target.GetType(), field).GetValue(target); }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
        /// <summary>Releases a mouse button in the next frame.</summary>
        public static void ReleaseMouse(int button = 0) { Input.mouseUps.Add(button); }

        /// <summary>Sends a pointer event to the enabled handlers of an active object.</summary>
        public static void Send(GameObject target, Pointer pointer)
        {
            var data = new PointerEventData(EventSystem.current);
            // Handlers run at once, outside any frame and with no raycast, so a covered object
            // still gets the event; Unity's EventSystem sends pointer events from its own update
            // after raycasting.
            foreach (var b in target.components.OfType<Behaviour>().Where(b => b.enabled && target.activeInHierarchy).ToList())
            {
                switch (pointer)
                {
                    case Pointer.Down: (b as IPointerDownHandler)?.OnPointerDown(data); break;
                    case Pointer.Up: (b as IPointerUpHandler)?.OnPointerUp(data); break;
                    case Pointer.Enter: (b as IPointerEnterHandler)?.OnPointerEnter(data); break;
                    case Pointer.Exit: (b as IPointerExitHandler)?.OnPointerExit(data); break;
                    case Pointer.BeginDrag: (b as IBeginDragHandler)?.OnBeginDrag(data); break;
                    case Pointer.Drag: (b as IDragHandler)?.OnDrag(data); break;
                    case Pointer.EndDrag: (b as IEndDragHandler)?.OnEndDrag(data); break;
                }
            }
        }

        /// <summary>Clicks a Button: selects its object and invokes onClick when it is active, enabled and interactable.</summary>
        public static void Click(GameObject buttonObject)
        {
            var button = buttonObject.GetComponent<Button>();
            if (button == null || !buttonObject.activeInHierarchy || !button.enabled || !button.interactable) return;
            EventSystem.current.currentSelectedGameObject = buttonObject;
            button.onClick.Invoke();
        }
    }

    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static string activeScene = "", pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static double lastFrame = -1 / 60.0;
        internal static int frame;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Members);
                if (field != null) return field;
            }
            throw new MissingFieldException(type.Name, name);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethod(name, Members, null, Type.EmptyTypes, null);
                if (method != null) return method;
            }
            return null;
        }

        /// <summary>
        /// Unity logs an exception thrown by Awake, Start, Update or another message and carries on
        /// with the frame; this stub rethrows it, so the rest of the frame is skipped.
        /// </summary>
        internal static object Call(object target, string name)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null) return null;
            try { return method.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Fills the null serialized lists, arrays and [Serializable] classes, as the engine's loader does.</summary>
        internal static void FillSerializedFields(Component component)
        {
            for (var t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.GetValue(component) != null) continue;
                    var type = f.FieldType;
                    if (type.IsArray) f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                        && (type.IsSerializable || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type)))
                        f.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(c => !c.destroyed);
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void Wake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (Live(behaviour)) Call(behaviour, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<Behaviour>().ToList())
            {
                if (!go.activeInHierarchy) return;
                Wake(behaviour);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<Behaviour>().ToList())
            {
                if (behaviour.awoken && behaviour.enabled) Call(behaviour, "OnDisable");
                if (behaviour is MonoBehaviour mono) StopCoroutines(mono, c => true);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var clone = CloneTree(original, map);
            // Every field was copied by MemberwiseClone, private and non-serialized ones included,
            // and only Unity objects, arrays and generic lists are remapped or copied; Unity's
            // Instantiate copies serialized fields only and deep-copies [Serializable] class
            // fields, which stay shared here.
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = component.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(Members))
                        f.SetValue(component, Remap(f.GetValue(component), map));
            clone.transform.Attach(parent);
            if (clone.activeInHierarchy) Activate(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name) { activeSelf = original.activeSelf };
            var from = (RectTransform)original.transform;
            var to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            to.sizeDelta = from.sizeDelta;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            map[original] = go;
            map[from] = to;
            var memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var component in original.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)memberwiseClone.Invoke(component, null);
                copy.gameObject = go;
                if (copy is Behaviour behaviour) behaviour.awoken = behaviour.started = false;
                go.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
                CloneTree(child.gameObject, map).transform.Attach(to);
            return go;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                UnityEngine.Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner) && !c.done && which(c)).ToList()) c.done = true;
        }

        static void Resume(Coroutine c)
        {
            c.lastStepFrame = frame;
            bool more;
            // An exception inside a coroutine ends it and is rethrown to the caller of
            // StartCoroutine or Frame, whereas Unity logs it and keeps running.
            try { more = c.routine.MoveNext(); }
            catch { c.done = true; throw; }
            if (c.done) return;
            if (!more) { c.done = true; return; }
            c.waitingFor = c.routine.Current;
            if (c.waitingFor is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
            else if (c.waitingFor is WaitForSecondsRealtime realtime) c.resumeAt = Time.realtimeSinceStartup + realtime.seconds;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.resumeAt;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine other: return other.done;
                // Any other yielded value, an IEnumerator included, resumes on the next frame;
                // Unity runs a yielded IEnumerator as a nested coroutine first.
                default: return true;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (endOfFrame ? c.waitingFor is WaitForEndOfFrame : c.lastStepFrame != frame && Ready(c)) Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// OnDestroy is never called here, and a destroyed component gets no OnDisable; Unity calls
        /// OnDisable and then OnDestroy.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var component in go.components) component.destroyed = true;
                go.transform.Attach(null);
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mono) StopCoroutines(mono, c => true);
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        internal static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now < lastFrame + 1 / 60.0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(lastFrame + 1 / 60.0 - now));
                now = clock.Elapsed.TotalSeconds;
            }
            Time.deltaTime = (float)(now - lastFrame);
            Time.time += Time.deltaTime;
            lastFrame = now;
            frame++;

            // Only Start, Update and OnGUI are called; this stub has no FixedUpdate or LateUpdate
            // step, both of which Unity also calls.
            foreach (var b in LiveComponents().OfType<Behaviour>().Where(b => !b.started).ToList())
                if (Live(b) && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in LiveComponents().OfType<Behaviour>().Where(b => b.started).ToList())
                if (Live(b)) Call(b, "Update");
            StepCoroutines(false);
            foreach (var tween in Tween.all.ToList())
            {
                if (tween.target is Object target && target.destroyed) tween.killed = true;
                if (!tween.killed && tween.playing) tween.Step(Time.deltaTime);
            }
            Tween.all.RemoveAll(t => t.killed);
            foreach (var source in LiveComponents().OfType<AudioSource>().ToList()) source.Advance(Time.deltaTime);
            foreach (var animation in LiveComponents().OfType<Animation>().ToList()) if (Live(animation)) animation.Advance(Time.deltaTime);
            Host.GuiBoxes.Clear();
            foreach (var b in LiveComponents().OfType<Behaviour>().ToList()) if (Live(b)) Call(b, "OnGUI");
            StepCoroutines(true);
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            Input.keysDown.Clear();
            Input.mouseUps.Clear();
            if (pendingScene != null) LoadPendingScene();
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            var operation = pendingLoad;
            pendingScene = null;
            pendingLoad = null;
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) DestroyNow(root);
            activeScene = name;
            // A scene name that was never registered still becomes active, with every root object
            // not marked keep destroyed and nothing built; Unity refuses to load a scene missing
            // from the build and keeps the current one.
            if (scenes.TryGetValue(name, out var build)) build();
            if (operation != null) { operation.progress = 1; operation.isDone = true; }
        }
    }
}
