// Stand-in for the Unity engine: the host loop, Time, Application, Debug and GUI (not Unity's code; only what the scripts call).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pending = new List<Object>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static double clock;

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            // There is no time scale, so time and unscaledTime are always the same clock, whereas
            // Unity's Time.time is scaled.
            Time.time = Time.unscaledTime = (float)clock;
            Time.frameCount++;
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.started))
            {
                if (!mb.Live) continue;
                mb.started = true;
                Messages.Send(mb, "Start");
            }
            // Unity's physics step and trigger messages come before Update, after last frame's destroys.
            Triggers();
            Send("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
            GUI.labels.Clear();
            Send("OnGUI");
            while (pending.Count > 0)
            {
                Object o = pending[0];
                pending.RemoveAt(0);
                DestroyNow(o);
            }
            Keyboard.Edge();
        }

        public static void Reset()
        {
            objects.ForEach(g => g.destroyed = true);
            components.ForEach(c => c.destroyed = true);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pending.Clear();
            contacts.Clear();
            clock = 0;
            Time.deltaTime = Time.time = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Keyboard.current = null;
            Keyboard.all.Clear();
            GUI.labels.Clear();
            AudioSource.played.Clear();
            Application.quitRequested = false;
            RenderSettings.ResetDefaults();
            Shader.cache.Clear();
            Material.defaultMaterial = null;
            Debug.messages.Clear();
        }

        private static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().ToArray();

        private static void Send(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.Live) Messages.Send(mb, message);
            }
        }

        /// <summary>
        /// Only pairs of a trigger and a CharacterController are checked, by overlapping bounds.
        /// Only OnTriggerEnter and OnTriggerStay are sent: a pair that stops touching is dropped
        /// from contacts without the OnTriggerExit that Unity sends.
        /// </summary>
        private static void Triggers()
        {
            Collider[] live = components.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            List<(Collider, Collider, bool)> events = new List<(Collider, Collider, bool)>();
            foreach (Collider t in live.Where(c => c.isTrigger && !(c is CharacterController)))
            {
                foreach (CharacterController cc in live.OfType<CharacterController>())
                {
                    if (cc.gameObject != t.gameObject && t.bounds.Intersects(cc.bounds)) events.Add((t, cc, !contacts.Contains((t, cc))));
                }
            }
            contacts = new HashSet<(Collider, Collider)>(events.Select(e => (e.Item1, e.Item2)));
            foreach ((Collider t, Collider cc, bool enter) in events)
            {
                if (enter)
                {
                    SendAll(t, "OnTriggerEnter", cc);
                    SendAll(cc, "OnTriggerEnter", t);
                }
                SendAll(t, "OnTriggerStay", cc);
                SendAll(cc, "OnTriggerStay", t);
            }
        }

        private static void SendAll(Collider receiver, string message, Collider other)
        {
            if (receiver.destroyed || other.destroyed) return;
            foreach (MonoBehaviour mb in receiver.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.awoken && !mb.destroyed) Messages.Send(mb, message, other);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!(obj is null) && !obj.destroyed && !pending.Contains(obj)) pending.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static bool quitRequested;

        public static bool isPlaying => true;
        /// <summary>
        /// This only sets quitRequested; nothing stops, whereas Unity's Application.Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static readonly List<string> messages = new List<string>();

        /// <summary>
        /// Log, LogWarning and LogError only add to messages and print nothing, unlike Unity, which
        /// writes to the Console and the player log. LogException alone also writes to standard
        /// error.
        /// </summary>
        public static void Log(object message) => messages.Add(Convert.ToString(message));
        public static void LogWarning(object message) => messages.Add("Warning: " + message);
        public static void LogError(object message) => messages.Add("Error: " + message);

        public static void LogException(Exception exception)
        {
            messages.Add("Exception: " + exception);
            Console.Error.WriteLine(exception);
        }
    }

    public static class GUI
    {
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// The position is ignored and nothing is drawn: the text is only recorded in labels, which
        /// RunFrame clears before each OnGUI pass.
        /// </summary>
        public static void Label(Rect position, string text) => labels.Add(text);
    }
}
