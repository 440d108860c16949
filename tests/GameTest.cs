using System.Linq;
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The stand-in engine's world is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CapybaraServicePrototype.Tests
{
    /// <summary>
    /// Starts the game as the example host does: a fresh stand-in world, a keyboard, and a
    /// GameObject with CSLevelManager whose first frame builds level 1.
    /// </summary>
    public abstract class GameTest
    {
        protected readonly Keyboard keyboard = new Keyboard();
        protected readonly CSLevelManager manager;

        protected GameTest()
        {
            StandIn.Reset();
            Keyboard.current = keyboard;
            manager = new GameObject("CSLevelManager").AddComponent<CSLevelManager>();
            Frames(1);
        }

        protected CSPlayerController Player { get { return manager.player; } }

        protected static void Frames(int count)
        {
            for (int i = 0; i < count; i++) StandIn.RunFrame(1f / 60f);
            // The stand-in logs a script's exception and goes on, as Unity does; here it fails.
            Assert.DoesNotContain(Debug.messages, m => m.StartsWith("Exception"));
        }

        protected static void Seconds(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds * 60f) + 1);
        }

        /// <summary>
        /// Holds the keys down for the frames, then lets them up for a frame.
        /// </summary>
        protected void Hold(int frames, params Key[] keys)
        {
            foreach (Key key in keys) keyboard.Press(key);
            Frames(frames);
            keyboard.ReleaseAll();
            Frames(1);
        }

        protected void Tap(params Key[] keys)
        {
            Hold(1, keys);
        }

        protected void Load(int level)
        {
            manager.LoadLevel(level);
            Frames(1);
        }

        protected CSWitness Witness(string id)
        {
            return manager.witnesses.First(w => w.witnessId == id);
        }

        protected CSBench Bench(string id)
        {
            return manager.FindBench(id);
        }

        /// <summary>
        /// Seats the witness as a bench's E does, then lets the manager work faith out.
        /// </summary>
        protected void Seat(string witnessId, string benchId)
        {
            Witness(witnessId).SitOn(Bench(benchId));
            Frames(1);
        }

        /// <summary>
        /// Seats the witness on level 1's bench and holds the service until it is over.
        /// </summary>
        protected void HoldLevelOneService()
        {
            Seat("W1", "B1");
            Tap(Key.Space);
            Seconds(1f);
        }

        protected static bool Played(string clip)
        {
            return AudioSource.played.Any(c => c.name == clip);
        }

        protected static string Hud
        {
            get { return string.Join("\n", GUI.labels); }
        }
    }
}
