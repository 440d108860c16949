/*
 * Checks the player's input through held keys: walking speed and direction, no walking during the
 * service, E calling, seating and taking back a witness, the follower cap, and R turning a bench.
 * Movement comes in whole frames of 1/60 s, so distances are checked to two or three decimal
 * places.
 */
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CapybaraServicePrototype.Tests
{
    public class PlayerControllerTests : GameTest
    {
        [Fact]
        public void TheKeysWalkThePlayerAtTheConfiguredSpeed()
        {
            Vector3 start = Player.transform.position;
            // Sixty frames of D are one second. At 4.5 units a second the player moves 4.5 along x
            // and its visual faces +x.
            Hold(60, Key.D);
            Assert.Equal(start.x + 4.5f, Player.transform.position.x, 2);
            Assert.Equal(start.z, Player.transform.position.z, 3);
            Assert.Equal(1f, Player.visualRoot.forward.x, 3);

            start = Player.transform.position;
            // Diagonal input is normalized, so each axis gets 4.5/√2 ≈ 3.18 in the same second
            // instead of 4.5.
            Hold(60, Key.W, Key.D);
            Assert.Equal(start.x + 4.5f / Mathf.Sqrt(2f), Player.transform.position.x, 2);
            Assert.Equal(start.z + 4.5f / Mathf.Sqrt(2f), Player.transform.position.z, 2);

            // No walking while the service plays.
            Seat("W1", "B1");
            Tap(Key.Space);
            start = Player.transform.position;
            Hold(10, Key.A);
            Assert.Equal(start, Player.transform.position);
        }

        [Fact]
        public void ECallsAWitnessSeatsItAndTakesItBack()
        {
            CSWitness w = Witness("W1");
            // A highlight list left empty, as a scene's serialized one is, tints the witness's renderers.
            w.highlightRenderers = new Renderer[0];
            Renderer body = w.bodyRoot.GetComponentInChildren<Renderer>();
            Color plain = body.material.color;
            // Twenty frames of W and D bring the player within reach of W1, so the HUD offers the
            // call.
            Hold(20, Key.W, Key.D);
            Assert.Contains("E: позвать свидетеля", Hud);
            Assert.NotEqual(plain, body.material.color);
            Tap(Key.E);
            Assert.True(w.isFollowing);
            // After 60 frames the follower settles at witnessFollowDistance from the player, on
            // the side opposite the player's facing.
            Frames(60);
            Vector3 offset = w.transform.position - Player.transform.position;
            Assert.Equal(manager.config.witnessFollowDistance, offset.magnitude, 1);
            Assert.True(Vector3.Dot(offset, Player.visualRoot.forward) < 0f);

            // 79 frames north and then 77 east bring the player to B1, where E seats the follower
            // with Preview faith.
            Hold(79, Key.W);
            Hold(77, Key.D);
            Tap(Key.E);
            Assert.Same(Bench("B1"), w.seatedBench);
            Assert.Equal(CSFaithState.Preview, w.faithState);
            Assert.Contains("E: забрать", Hud);

            // E on the occupied bench takes the witness back into following.
            Tap(Key.E);
            Assert.Null(w.seatedBench);
            Assert.True(w.isFollowing);
        }

        [Fact]
        public void NoMoreWitnessesFollowThanTheCap()
        {
            Load(9);
            // Calling all four witnesses on level 9 leaves three following; the fourth call is
            // refused.
            foreach (string id in new[] { "W1", "W2", "W3", "W4" }) Witness(id).Interact(Player);
            Assert.Equal(3, manager.CountFollowingWitnesses());
            Assert.False(Witness("W4").isFollowing);
        }

        [Fact]
        public void RTurnsTheBenchInFrontUntilItFacesTheStatue()
        {
            Load(2);
            CSBench bench = Bench("B1");
            CSWitness w = Witness("W1");
            Seat("W1", "B1");
            Assert.Equal(CSFaithState.None, w.faithState);
            // The position and one frame of D put the player in front of B1 and facing it, which R
            // acts on.
            Player.transform.position = new Vector3(-1.4f, 0.03f, 2f);
            Hold(1, Key.D);

            Quaternion before = bench.transform.rotation;
            // Each R turns the bench by 45°. After the first turn it does not yet face the statue,
            // so faith stays None. After the second it faces +x, which gives Preview and plays the
            // align sound.
            Tap(Key.R);
            Assert.Equal(45f, Quaternion.Angle(before, bench.transform.rotation), 1);
            Assert.Equal(CSFaithState.None, w.faithState);

            Tap(Key.R);
            Assert.Equal(1f, bench.transform.forward.x, 3);
            Assert.Equal(CSFaithState.Preview, w.faithState);
            Assert.True(Played("sfx_bench_align_success"));
        }
    }
}
