// Stand-in for the Unity Input System: Keyboard, Key and KeyControl, with keys set by the host (not Unity's code; only what the scripts call).
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Values follow this list's own order, so a Key cast to int differs from Unity's Key, which
    /// holds many more keys between these.
    /// </summary>
    public enum Key
    {
        None, Space, Enter, Tab, Escape, Backspace, LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard
    {
        internal static readonly List<Keyboard> all = new List<Keyboard>();
        internal readonly HashSet<Key> down = new HashSet<Key>();
        internal readonly HashSet<Key> downAtEdge = new HashSet<Key>();
        private static Keyboard currentKeyboard;

        public Keyboard()
        {
            all.Add(this);
        }

        /// <summary>
        /// Has a public setter here, while Unity's is read-only and follows the keyboard last added
        /// or used; a keyboard set here also joins the list that Edge updates.
        /// </summary>
        public static Keyboard current
        {
            get => currentKeyboard;
            set
            {
                currentKeyboard = value;
                if (!(value is null) && !all.Contains(value)) all.Add(value);
            }
        }
        public KeyControl this[Key key] => new KeyControl(this, key);
        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl rKey => this[Key.R];
        public KeyControl sKey => this[Key.S];
        public KeyControl wKey => this[Key.W];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl f1Key => this[Key.F1];
        public KeyControl f2Key => this[Key.F2];
        public KeyControl f3Key => this[Key.F3];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];

        public void Press(Key key) => down.Add(key);
        public void Release(Key key) => down.Remove(key);
        public void ReleaseAll() => down.Clear();

        // End of a frame: what is down now is what was down at the last edge.
        internal static void Edge()
        {
            foreach (Keyboard k in all)
            {
                k.downAtEdge.Clear();
                k.downAtEdge.UnionWith(k.down);
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl
    {
        private readonly Keyboard keyboard;

        internal KeyControl(Keyboard keyboard, Key key)
        {
            this.keyboard = keyboard;
            keyCode = key;
        }

        public Key keyCode { get; }
        public bool isPressed => keyboard.down.Contains(keyCode);
        public bool wasPressedThisFrame => isPressed && !keyboard.downAtEdge.Contains(keyCode);
        public bool wasReleasedThisFrame => !isPressed && keyboard.downAtEdge.Contains(keyCode);
    }
}
