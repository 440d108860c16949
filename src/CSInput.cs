/*
 * Reads Unity's Input System keyboard on every property access and keeps no state of its own, so
 * each value reflects the frame in which it is read. Move merges WASD and the arrow keys into one
 * direction vector. The one-shot action properties all go through KeyDown, which maps a private
 * key enum to a single physical key. With no keyboard present, every property reports no input.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CapybaraServicePrototype
{
    public static class CSInput
    {
        public static Vector2 Move
        {
            get
            {
                Keyboard keyboard = Keyboard.current;
                // With no keyboard connected, movement is zero rather than an error.
                if (keyboard == null) return Vector2.zero;

                float x = 0f;
                float y = 0f;

                // Opposite keys cancel, so holding A and D gives x = -1 + 1 = 0, while A and Left
                // Arrow together still give only -1 because they share one check.
                if (keyboard.aKey.isPressed || keyboard.leftArrowKey.isPressed) x -= 1f;
                if (keyboard.dKey.isPressed || keyboard.rightArrowKey.isPressed) x += 1f;
                if (keyboard.sKey.isPressed || keyboard.downArrowKey.isPressed) y -= 1f;
                if (keyboard.wKey.isPressed || keyboard.upArrowKey.isPressed) y += 1f;

                Vector2 result = new Vector2(x, y);
                // A diagonal such as (1, 1) has sqrMagnitude 2, so it is normalized to about
                // (0.707, 0.707) and diagonal speed matches straight speed; a single axis keeps
                // its length of 1.
                return result.sqrMagnitude > 1f ? result.normalized : result;
            }
        }

        public static bool InteractPressed { get { return KeyDown(CSGameKey.Interact); } }
        public static bool RotatePressed { get { return KeyDown(CSGameKey.Rotate); } }
        public static bool RitualPressed { get { return KeyDown(CSGameKey.Ritual); } }
        public static bool RestartPressed { get { return KeyDown(CSGameKey.Restart); } }
        public static bool LevelOnePressed { get { return KeyDown(CSGameKey.LevelOne); } }
        public static bool NextLevelPressed { get { return KeyDown(CSGameKey.NextLevel); } }
        public static bool PreviousLevelPressed { get { return KeyDown(CSGameKey.PreviousLevel); } }
        public static bool EscapePressed { get { return KeyDown(CSGameKey.Escape); } }

        private enum CSGameKey
        {
            Interact,
            Rotate,
            Ritual,
            Restart,
            LevelOne,
            NextLevel,
            PreviousLevel,
            Escape
        }

        /// <summary>
        /// wasPressedThisFrame is true only on the frame the key goes down, so holding a key does
        /// not repeat the action.
        /// </summary>
        private static bool KeyDown(CSGameKey key)
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard == null) return false;

            switch (key)
            {
                case CSGameKey.Interact: return keyboard.eKey.wasPressedThisFrame;
                case CSGameKey.Rotate: return keyboard.rKey.wasPressedThisFrame;
                case CSGameKey.Ritual: return keyboard.spaceKey.wasPressedThisFrame;
                case CSGameKey.Restart: return keyboard.backspaceKey.wasPressedThisFrame;
                case CSGameKey.LevelOne: return keyboard.f1Key.wasPressedThisFrame;
                case CSGameKey.NextLevel: return keyboard.f2Key.wasPressedThisFrame;
                case CSGameKey.PreviousLevel: return keyboard.f3Key.wasPressedThisFrame;
                case CSGameKey.Escape: return keyboard.escapeKey.wasPressedThisFrame;
                default: return false;
            }
        }
    }
}
