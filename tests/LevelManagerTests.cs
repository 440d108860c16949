/*
 * Drives CSLevelManager through its level rules with GameTest's frames and keys: building a level,
 * faith reaching a seated witness from the statue or through a chain of witnesses, sight blockers,
 * the service on Space with its error, play and door phases, the exit and the move to the next
 * level, the level keys, and a bridge tied to a bench over water. Each test starts on level 1 as
 * the base constructor builds it and calls Load to switch. Each seat is followed by a frame so the
 * manager works faith and state out before the asserts.
 */
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CapybaraServicePrototype.Tests
{
    public class LevelManagerTests : GameTest
    {
        [Fact]
        public void TheFirstFrameBuildsLevelOne()
        {
            // After the single frame run by the constructor, level 1 exists with one bench, one
            // door and one witness, and the ritual waits in Preparation.
            Assert.Equal(1, manager.currentLevel);
            Assert.Equal("CS_Level_01", manager.levelRoot.name);
            Assert.NotNull(manager.player);
            Assert.NotNull(manager.statue);
            Assert.Single(manager.benches);
            Assert.Single(manager.doors);
            Assert.Single(manager.witnesses);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);
            Assert.Contains("Уровень 1/9", Hud);
        }

        [Fact]
        public void AWitnessFacingTheStatueBelievesUntilItStandsUp()
        {
            CSWitness w = Witness("W1");
            // Seating alone gives Preview faith from the statue and moves the ritual to Ready,
            // which also plays the ready sound.
            Seat("W1", "B1");
            Assert.Equal(CSFaithState.Preview, w.faithState);
            Assert.True(w.faithFromStatue);
            Assert.True(w.visionLine.enabled);
            Assert.Equal(CSRitualState.Ready, manager.ritualState);
            Assert.True(Played("sfx_oath_ready"));

            // Interacting with the occupied bench stands the witness up; one frame later its
            // faith, its vision line and the Ready state are gone.
            Bench("B1").Interact(Player);
            Frames(1);
            Assert.Equal(CSFaithState.None, w.faithState);
            Assert.False(w.visionLine.enabled);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);

            // A level built under a manager away from the origin still turns its bench to the statue.
            manager.transform.position = new Vector3(0f, 0f, 40f);
            Load(1);
            Seat("W1", "B1");
            Assert.Equal(CSFaithState.Preview, Witness("W1").faithState);
        }

        [Fact]
        public void AVisionBlockerStopsFaith()
        {
            Load(3);
            CSWitness w = Witness("W1");
            // Seating on B_trap leaves the sight line blocked: no faith, the blocked mark shown
            // where the line stops, and the ritual still in Preparation.
            Seat("W1", "B_trap");
            Assert.True(w.lastVisionBlocked);
            Assert.Equal(CSFaithState.None, w.faithState);
            Assert.True(w.blockedMark.activeSelf);
            // The red line ends where it meets the column's near face (x 1.4).
            Assert.Equal(1.4f, w.blockedMark.transform.position.x, 2);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);

            // Moving the same witness to B_clear clears the blocked flag and hides the mark, so
            // nothing from the earlier seat is kept.
            Seat("W1", "B_clear");
            Assert.False(w.lastVisionBlocked);
            Assert.False(w.blockedMark.activeSelf);
            Assert.Equal(CSFaithState.Preview, w.faithState);
        }

        [Fact]
        public void AChainBelievesOnlyWithEveryLink()
        {
            Load(8);
            // Level 8 is a four-witness chain. Seating from the far end inward leaves nobody
            // believing, because faith needs each link back to the statue.
            Seat("W1", "B4_far");
            Seat("W2", "B3");
            Seat("W3", "B2");
            Assert.Equal(0, manager.CountBelievingWitnesses());
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);

            // The last seat links W4 to the statue, and all four believe at once. W1 takes its
            // faith from W2, and the leaf oath and the ritual turn Ready.
            Seat("W4", "B1");
            Assert.Equal(4, manager.CountBelievingWitnesses());
            Assert.True(Witness("W4").faithFromStatue);
            Assert.Same(Witness("W2"), Witness("W1").faithSourceWitness);
            Assert.Equal(CSOathState.Ready, manager.GetOathState(CSOathType.Leaf));
            Assert.Equal(CSRitualState.Ready, manager.ritualState);
        }

        [Fact]
        public void TheServiceAskedTooEarlyNamesWhatIsMissing()
        {
            // With nobody seated, Space goes to Error, and the message gives the believer count
            // ("верующих 0/1"), which the HUD also shows.
            Tap(Key.Space);
            Assert.Equal(CSRitualState.Error, manager.ritualState);
            Assert.Contains("верующих 0/1", manager.lastError);
            Assert.Contains(manager.lastError, Hud);
            Assert.True(Played("sfx_ritual_error_soft"));
            // A second Space during Error keeps it Error. Only the timer, run out within
            // Seconds(1.2f), returns the ritual to Preparation.
            Tap(Key.Space);
            Assert.Equal(CSRitualState.Error, manager.ritualState);
            Seconds(1.2f);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);
            // Once the error has cleared, seating gives Ready, and the HUD no longer carries the
            // not-ready text.
            Seat("W1", "B1");
            Assert.Equal(CSRitualState.Ready, manager.ritualState);
            Assert.DoesNotContain("Служба не готова", Hud);

            Load(4);
            // On level 4, with the witness on B_water, the error names only what is still missing
            // ("sun") and not the part already met ("water").
            Seat("W1", "B_water");
            Tap(Key.Space);
            Assert.Contains("sun", manager.lastError);
            Assert.DoesNotContain("water", manager.lastError);

            Load(3);
            // On level 3, a failed Space with the sight line blocked also plays the blocked puff.
            Seat("W1", "B_trap");
            Tap(Key.Space);
            Assert.True(Played("sfx_faith_blocked_puff"));
        }

        [Fact]
        public void TheServiceOpensTheDoorAndMakesFaithActive()
        {
            Seat("W1", "B1");
            // While the service plays, CanInteract is false and the door is still shut.
            Tap(Key.Space);
            Assert.Equal(CSRitualState.RitualPlaying, manager.ritualState);
            Assert.False(manager.CanInteract());
            Assert.False(manager.doors[0].isOpen);

            // Seconds(1f) runs 61 frames, enough for the service to finish: the door is open with
            // its collider off, the faith is Active, and the ritual is ServiceActive.
            Seconds(1f);
            Assert.True(manager.doors[0].isOpen);
            Assert.False(manager.doors[0].blockingCollider.enabled);
            Assert.Equal(CSFaithState.Active, Witness("W1").faithState);
            Assert.Equal(CSRitualState.ServiceActive, manager.ritualState);
            Assert.True(Played("sfx_ritual_start"));
            Assert.True(Played("sfx_faith_wave_step"));
            Assert.True(Played("sfx_door_open"));
            Assert.True(Played("sfx_ritual_success_mmm"));
        }

        [Fact]
        public void TheExitOpensOnlyAfterTheServiceAndLeadsOn()
        {
            // Standing on the exit before any service only sets the exit-closed error and leaves
            // the ritual in Preparation.
            Vector3 exit = manager.levelRoot.Find("Exit").position;
            Player.transform.position = exit;
            Frames(2);
            Assert.Contains("Выход ещё закрыт", manager.lastError);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);

            // The player goes back to safePoint first, so the exit is not touched while the
            // service runs.
            Player.transform.position = manager.safePoint;
            HoldLevelOneService();
            Player.transform.position = exit;
            // Reaching the exit after the service completes the level at once, but the switch to
            // level 2 comes only after a delay within 1.5 seconds.
            Frames(1);
            Assert.Equal(CSRitualState.Completed, manager.ritualState);
            Assert.Equal(1, manager.currentLevel);
            Seconds(1.5f);
            Assert.Equal(2, manager.currentLevel);
            Assert.Equal(CSRitualState.Preparation, manager.ritualState);

            Load(9);
            // Completing level 9 does not advance: the manager stays on 9 in Completed and shows
            // the all-levels-done text.
            manager.CompleteCurrentLevel();
            Seconds(2f);
            Assert.Equal(9, manager.currentLevel);
            Assert.Equal(CSRitualState.Completed, manager.ritualState);
            Assert.Contains("Все уровни пройдены", Hud);
        }

        [Fact]
        public void TheLevelKeysStayWithinTheNineLevels()
        {
            // F2 steps forward and F3 steps back, with level 1 as the floor. F2 on level 9 stays
            // on 9, and F1 returns to level 1.
            Tap(Key.F2);
            Assert.Equal(2, manager.currentLevel);
            Tap(Key.F3);
            Tap(Key.F3);
            Assert.Equal(1, manager.currentLevel);
            Load(9);
            Tap(Key.F2);
            Assert.Equal(9, manager.currentLevel);
            Tap(Key.F1);
            Assert.Equal(1, manager.currentLevel);

            Transform before = manager.levelRoot;
            // Backspace destroys the old level root (Unity's == reports a destroyed object as
            // null) and rebuilds level 1.
            Tap(Key.Backspace);
            Assert.True(before == null);
            Assert.Equal("CS_Level_01", manager.levelRoot.name);

            // The old player stands where level 7 has water; it is gone before the new level's contacts.
            Load(6);
            Player.transform.position = new Vector3(3f, 0.03f, 0.4f);
            Tap(Key.F2);
            Assert.Equal(7, manager.currentLevel);
            Assert.DoesNotContain("Вода", Hud);

            // Escape asks the application to quit.
            Tap(Key.Escape);
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void TheBridgeFollowsItsBenchAndTheWaterSendsBack()
        {
            Load(7);
            // The gate's side walls reach the room's walls, so the exit is not reached around the gate.
            Assert.Contains(manager.levelRoot.GetComponentsInChildren<Collider>(), c => c.bounds.Contains(new Vector3(11f, 1f, 6.5f)));
            CSBridge bridge = manager.bridges[0];
            // Stepping onto water with no bridge sends the player back to safePoint within two
            // frames.
            Vector3 onWater = new Vector3(3f, 0.03f, 0.4f);
            Player.transform.position = onWater;
            Frames(2);
            Assert.Equal(manager.safePoint, Player.transform.position);

            // A witness on the bridge bench gives only a Preview bridge, whose collider stays off
            // until the service.
            Seat("W2", "B_bridge");
            Frames(1);
            Assert.Equal(CSBridgeState.Preview, bridge.state);
            Assert.False(bridge.bridgeCollider.enabled);

            Seat("W1", "B_gate");
            // With W1 on B_gate the service succeeds. The bridge turns Active and solid, and a
            // player standing on it at x 0 stays put.
            Tap(Key.Space);
            Seconds(1.2f);
            Assert.Equal(CSRitualState.ServiceActive, manager.ritualState);
            Assert.Equal(CSBridgeState.Active, bridge.state);
            Assert.True(bridge.bridgeCollider.enabled);
            Vector3 onBridge = new Vector3(0f, 0.03f, 0.4f);
            Player.transform.position = onBridge;
            Frames(2);
            Assert.Equal(onBridge, Player.transform.position);

            // Standing W2 up fades the bridge. While it is Fading the collider stays on and the
            // player is not moved. Once it is Disabled, the player on it is sent back to
            // safePoint.
            Bench("B_bridge").Interact(Player);
            Frames(2);
            Assert.Equal(CSBridgeState.Fading, bridge.state);
            Assert.True(bridge.bridgeCollider.enabled);
            Assert.Equal(onBridge, Player.transform.position);
            Seconds(2f);
            Assert.Equal(CSBridgeState.Disabled, bridge.state);
            Assert.False(bridge.bridgeCollider.enabled);
            Assert.Equal(manager.safePoint, Player.transform.position);
        }
    }
}
