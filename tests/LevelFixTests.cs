/*
 * Covers two level cases. On level 6 a second witness takes faith from the first, and the service
 * opens the door. A door flashed by two failed services ends at the scale it started with.
 */
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CapybaraServicePrototype.Tests
{
    public class LevelFixTests : GameTest
    {
        [Fact]
        public void LevelSixChainSeesPastTheFaithWall()
        {
            Load(6);
            Seat("W1", "B1");
            Seat("W2", "B2");
            Assert.Equal(CSFaithState.Preview, Witness("W1").faithState);
            Assert.Same(Witness("W1"), Witness("W2").faithSourceWitness);
            Tap(Key.Space);
            Seconds(1.5f);
            Assert.True(manager.doors[0].isOpen);
        }

        [Fact]
        public void ADoorFlashedTwiceReturnsToItsFirstScale()
        {
            Transform visual = manager.doors[0].visualRoot;
            Vector3 first = visual.localScale;
            Tap(Key.Space);
            // With nobody seated, Space fails. This waits up to 120 frames (two seconds) for that
            // Error to clear back to Preparation.
            for (int i = 0; i < 120 && manager.ritualState != CSRitualState.Preparation; i++) Frames(1);
            Assert.NotEqual(first, visual.localScale);
            Tap(Key.Space);
            Seconds(1.5f);
            Assert.Equal(first, visual.localScale);
        }
    }
}
