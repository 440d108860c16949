// Stand-in for the Unity engine: MonoBehaviour, coroutines and script messages (not Unity's code; only what the scripts call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        internal bool Live => !destroyed && awoken && enabled && go.activeInHierarchy;

        internal void Activated()
        {
            if (!awoken && !destroyed)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (enabled && !destroyed && go.activeInHierarchy) Messages.Send(this, "OnEnable");
        }

        internal void Deactivated()
        {
            StopAllCoroutines();
            if (awoken && enabled) Messages.Send(this, "OnDisable");
        }

        internal override void OnEnabledChanged()
        {
            if (awoken && go.activeInHierarchy) Messages.Send(this, enabled ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, 0);
            return m is null || !go.activeInHierarchy ? Begin(null, methodName) : Begin(m.Invoke(this, null) as IEnumerator, methodName);
        }

        private Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine is null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine " + methodName + " couldn't be started on '" + name + "'.");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            StandIn.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine?.owner == this) routine.done = true;
        }

        public void StopCoroutine(string methodName) => StandIn.coroutines.ForEach(c => c.done |= c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => StandIn.coroutines.ForEach(c => c.done |= c.owner == this);
    }

    public class YieldInstruction
    {
    }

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
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        private readonly IEnumerator routine;
        internal bool done;
        private int frame;
        private float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        /// <summary>
        /// Any yielded value other than WaitForSeconds or an unfinished Coroutine only delays by
        /// one frame. So a yielded IEnumerator, which Unity runs as a nested coroutine, and
        /// WaitUntil or WaitForEndOfFrame are not waited on here.
        /// </summary>
        internal bool Ready => frame < Time.frameCount && Time.time >= until && !(routine.Current is Coroutine c && !c.done);

        internal void Step()
        {
            if (done) return;
            bool more = false;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (done) return;
            done = !more;
            frame = Time.frameCount;
            until = more && routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
    }

    // Unity finds script messages by name, private and inherited ones too.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; !(t is null) && found is null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (found is null && m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) found = m;
                }
            }
            return cache[(type, name, argCount)] = found;
        }

        internal static void Send(Object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name, arg is null ? 0 : 1);
            try
            {
                if (m?.Invoke(target, arg is null ? null : new[] { arg }) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
