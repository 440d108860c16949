// Stand-in for the Unity engine: Animator and controller parameters, kept as records only (not Unity's code; only what the scripts call).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        // Unity keeps these in the controller asset; here the host or a test fills them in.
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorControllerParameter[] parameters => runtimeAnimatorController?.parameters.ToArray() ?? new AnimatorControllerParameter[0];
        public int parameterCount => parameters.Length;

        public static int StringToHash(string name)
        {
            int h = unchecked((int)2166136261);
            foreach (char c in name) h = unchecked((h ^ c) * 16777619);
            return h;
        }

        private T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default(T);
        /// <summary>
        /// Stores a value under any id without checking the controller's parameters, unlike Unity,
        /// which warns that the parameter does not exist and stores nothing.
        /// </summary>
        public void SetBool(int id, bool value) => values[id] = value;
        public void SetBool(string name, bool value) => values[StringToHash(name)] = value;
        public bool GetBool(int id) => Get<bool>(id);
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetFloat(int id, float value) => values[id] = value;
        public void SetFloat(string name, float value) => values[StringToHash(name)] = value;
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public void SetInteger(int id, int value) => values[id] = value;
        public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
        public int GetInteger(int id) => Get<int>(id);
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        /// <summary>
        /// A trigger stays true until it is overwritten, while Unity resets it when a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(int id) => values[id] = true;
        public void SetTrigger(string name) => values[StringToHash(name)] = true;
    }
}
