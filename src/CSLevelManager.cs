/*
 * Runs each level from start to finish. LoadLevel clears the previous level's lists and calls
 * CSLevelFactory.BuildLevel, then RecalculateFaith turns the benches' sight lines into believers
 * and records the order in which faith reached them. Other code calls MarkDirty, and the next
 * Update recalculates once. Space starts either the error routine, which reports what is missing
 * and returns to Preparation, or the service routine, which walks the recorded order, makes faith
 * active, fulfils oaths, opens ready doors and activates bridges. The ritual state decides whether
 * the player may interact, whether the exit works and what the HUD says.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// The start of the game: builds the levels through CSLevelFactory, works out faith from the
    /// benches' sight lines, runs the service and the level keys, and draws the HUD.
    /// </summary>
    public class CSLevelManager : MonoBehaviour
    {
        /// <summary>
        /// LoadLevel clamps to 1..LevelCount, so asking for the next level on level 9 reloads level
        /// 9, and asking for the previous level on level 1 reloads level 1.
        /// </summary>
        public const int LevelCount = 9;

        public CSConfig config;
        public CSMaterials materials;
        public CSAudioBank audioBank;
        public int currentLevel = 1;
        public CSPlayerController player;
        public Transform levelRoot;
        /// <summary>
        /// Where ReturnPlayerToSafePoint puts the player. LoadLevel itself does not reset it.
        /// </summary>
        public Vector3 safePoint;
        public CSStatue statue;
        public List<CSBench> benches = new List<CSBench>();
        public List<CSInteractable> interactables = new List<CSInteractable>();
        public List<CSDoor> doors = new List<CSDoor>();
        public List<CSBridge> bridges = new List<CSBridge>();
        public List<CSWitness> witnesses = new List<CSWitness>();
        /// <summary>
        /// Space acts only in Preparation and Ready. Those two states are set by RecalculateFaith's
        /// readiness check and by the end of the error routine.
        /// </summary>
        public CSRitualState ritualState = CSRitualState.Preparation;
        /// <summary>
        /// Drawn as its own HUD line whenever it is not empty. It is cleared on load, on reaching
        /// Ready and when the service starts.
        /// </summary>
        public string lastError = "";

        /// <summary>
        /// Set by MarkDirty and cleared by RecalculateFaith, so many changes in one frame cost a
        /// single recalculation in the next Update.
        /// </summary>
        private bool dirty;
        /// <summary>
        /// Believers in the order faith reached them; the service wave walks this list.
        /// </summary>
        private readonly List<CSWitness> faithOrder = new List<CSWitness>();

        /// <summary>
        /// One seated witness's view: it targets the statue, a bench or nothing, plus the point
        /// where its drawn line ends.
        /// </summary>
        private class Sight
        {
            public CSWitness witness;
            public bool targetIsStatue;
            public CSBench targetBench;
            public Vector3 end;
        }

        void Awake()
        {
            // Without an assigned asset, CSConfig's field initializers apply.
            if (config == null) config = ScriptableObject.CreateInstance<CSConfig>();
            materials = new CSMaterials();
            audioBank = gameObject.AddComponent<CSAudioBank>();
        }

        void Start()
        {
            LoadLevel(1);
        }

        void Update()
        {
            // At most one level key acts per frame, with restart checked first. Each key goes
            // through LoadLevel's clamp.
            if (CSInput.RestartPressed) LoadLevel(currentLevel);
            else if (CSInput.LevelOnePressed) LoadLevel(1);
            else if (CSInput.NextLevelPressed) LoadLevel(currentLevel + 1);
            else if (CSInput.PreviousLevelPressed) LoadLevel(currentLevel - 1);
            if (CSInput.EscapePressed) Application.Quit();

            // Recalculating before the Space check means the Ready state already reflects this
            // frame's changes when Space is read.
            if (dirty) RecalculateFaith(false);
            if (CSInput.RitualPressed)
            {
                // The service can be asked for only while setting up; elsewhere Space does nothing.
                if (ritualState == CSRitualState.Preparation) StartCoroutine(ServiceErrorRoutine());
                else if (ritualState == CSRitualState.Ready) StartCoroutine(ServiceRoutine());
            }

            // Bridges, bench labels and door visuals refresh every frame in every state, including
            // during the service.
            for (int i = 0; i < bridges.Count; i++)
            {
                if (bridges[i] != null) bridges[i].Tick();
            }
            for (int i = 0; i < benches.Count; i++)
            {
                if (benches[i] == null) continue;
                benches[i].UpdateLabel();
                benches[i].RefreshOathFx();
            }
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i] != null) doors[i].RefreshVisuals();
            }
        }

        public void LoadLevel(int level)
        {
            currentLevel = Mathf.Clamp(level, 1, LevelCount);
            // Stops any service, error or completion routine so that none of them acts on the new
            // level after its wait.
            StopAllCoroutines();
            // Destroy takes effect at the end of the frame. Clearing the lists below keeps the
            // manager from using the old objects in the meantime.
            if (levelRoot != null) Destroy(levelRoot.gameObject);
            levelRoot = null;
            player = null;
            statue = null;
            benches.Clear();
            interactables.Clear();
            doors.Clear();
            bridges.Clear();
            witnesses.Clear();
            faithOrder.Clear();
            ritualState = CSRitualState.Preparation;
            lastError = "";
            CSLevelFactory.BuildLevel(this, currentLevel);
            // Called directly rather than through MarkDirty, so the new level's faith and
            // readiness are set before the next Update.
            RecalculateFaith(false);
        }

        public void MarkDirty()
        {
            dirty = true;
        }

        public bool CanInteract()
        {
            // Interaction stays allowed in Error and ServiceActive. Only a playing service or a
            // completed level locks it.
            return ritualState != CSRitualState.RitualPlaying && ritualState != CSRitualState.Completed;
        }

        /// <summary>
        /// Each seated witness sees the nearest of the statue and the other benches within the
        /// vision angle of its bench's forward. Faith starts at the statue and passes to witnesses
        /// whose target bench holds a believer, round by round, so chains believe link by link and
        /// a cycle that never reaches the statue never believes.
        /// </summary>
        public void RecalculateFaith(bool activate)
        {
            dirty = false;
            faithOrder.Clear();
            List<Sight> sights = new List<Sight>();
            for (int i = 0; i < witnesses.Count; i++)
            {
                CSWitness w = witnesses[i];
                if (w == null) continue;
                // Every witness restarts at None so that faith from an earlier layout never
                // lingers. Unseated witnesses stay at None and lose their line.
                w.SetFaith(CSFaithState.None, false, null);
                w.lastVisionBlocked = false;
                if (w.seatedBench == null) w.HideVisionLine();
                else sights.Add(Look(w));
            }

            // Faith is Active during the service's final pass and once the service is active;
            // otherwise it is only a Preview.
            CSFaithState believing = activate || ritualState == CSRitualState.ServiceActive ? CSFaithState.Active : CSFaithState.Preview;
            for (int i = 0; i < sights.Count; i++)
            {
                // Seeds round zero with witnesses whose unblocked sight ends at the statue.
                if (sights[i].targetIsStatue && !sights[i].witness.lastVisionBlocked) Believe(sights[i].witness, believing, true, null);
            }
            List<Sight> reached = new List<Sight>();
            // Each round scans first and applies afterwards, so faith moves one link per round and
            // faithOrder lists witnesses by link count from the statue. Example: A sees the
            // statue, B sees A's bench and C sees B's bench. A seeds, B joins in round one, C in
            // round two, and round three finds nobody, which ends the loop.
            do
            {
                reached.Clear();
                for (int i = 0; i < sights.Count; i++)
                {
                    Sight s = sights[i];
                    // Skips blocked witnesses, existing believers and witnesses that see no bench.
                    // Looking at an empty bench passes nothing on.
                    if (s.witness.lastVisionBlocked || s.witness.IsBelievingPreviewOrActive() || s.targetBench == null) continue;
                    CSWitness source = s.targetBench.seatedWitness;
                    if (source != null && source.IsBelievingPreviewOrActive()) reached.Add(s);
                }
                for (int i = 0; i < reached.Count; i++) Believe(reached[i].witness, believing, false, reached[i].targetBench.seatedWitness);
            }
            while (reached.Count > 0);

            // Blocked lines are red and stop at the blocker, believers' lines are gold, and all
            // other lines are grey.
            for (int i = 0; i < sights.Count; i++)
            {
                CSWitness w = sights[i].witness;
                if (w.lastVisionBlocked) w.DrawVisionLine(sights[i].end, new Color(1f, 0.2f, 0.15f, 1f), true);
                else if (w.IsBelievingPreviewOrActive()) w.DrawVisionLine(sights[i].end, new Color(1f, 0.82f, 0.16f, 1f), false);
                else w.DrawVisionLine(sights[i].end, new Color(0.6f, 0.6f, 0.6f, 1f), false);
            }

            // Readiness is judged only while setting up, so Error, the playing service,
            // ServiceActive and Completed are never overwritten here. A level with no doors
            // becomes ready at once.
            if (ritualState == CSRitualState.Preparation || ritualState == CSRitualState.Ready)
            {
                bool ready = true;
                for (int i = 0; i < doors.Count; i++)
                {
                    if (doors[i] != null && !doors[i].HasAllOathsFulfilledOrReady()) ready = false;
                }
                // The sound plays only on the step from Preparation to Ready, not on each
                // recalculation while the level stays ready.
                if (ready && ritualState == CSRitualState.Preparation)
                {
                    audioBank.Play(CSSfxId.OathReady);
                    lastError = "";
                }
                ritualState = ready ? CSRitualState.Ready : CSRitualState.Preparation;
            }
        }

        void Believe(CSWitness w, CSFaithState state, bool fromStatue, CSWitness source)
        {
            w.SetFaith(state, fromStatue, source);
            // The order of these calls is the order in which the service wave flashes benches.
            faithOrder.Add(w);
        }

        Sight Look(CSWitness w)
        {
            CSBench bench = w.seatedBench;
            Vector3 eye = bench.GetEyePosition();
            Vector3 forward = bench.transform.forward;
            // Flattened so that only the horizontal heading counts when angles are compared.
            forward.y = 0f;
            Sight s = new Sight();
            s.witness = w;
            // best shrinks with every target seen, so the nearest target wins. When nothing is
            // seen, the grey line ends 1.5 units straight ahead.
            float best = float.MaxValue;
            Vector3 target = eye + forward.normalized * 1.5f;
            // The statue is tried before the benches, and a later target must be strictly nearer.
            // At equal distance the statue wins, then the earlier bench in the list.
            if (statue != null && Sees(eye, forward, statue.transform.position, ref best))
            {
                s.targetIsStatue = true;
                target = statue.transform.position;
            }
            for (int i = 0; i < benches.Count; i++)
            {
                CSBench other = benches[i];
                if (other == null || other == bench || !Sees(eye, forward, other.transform.position, ref best)) continue;
                // A nearer bench replaces the statue as the target.
                s.targetIsStatue = false;
                s.targetBench = other;
                target = other.transform.position;
            }
            // The sight line runs level at eye height.
            s.end = new Vector3(target.x, eye.y, target.z);
            // Only a real target can be blocked. On a hit, the line end moves to the blocker's
            // entry point.
            if ((s.targetIsStatue || s.targetBench != null) && FindBlocker(eye, s.end, out s.end)) w.lastVisionBlocked = true;
            return s;
        }

        bool Sees(Vector3 eye, Vector3 forward, Vector3 point, ref float best)
        {
            Vector3 to = point - eye;
            to.y = 0f;
            float distance = to.magnitude;
            // Points closer than 0.01 are ignored. Example with visionAngle 6: a point 5 units
            // ahead and 0.5 aside lies at about 5.7 degrees and is seen; at 0.6 aside it lies at
            // about 6.8 degrees and is not.
            if (distance < 0.01f || distance >= best || Vector3.Angle(forward, to) > config.visionAngle) return false;
            best = distance;
            return true;
        }

        /// <summary>
        /// The nearest point where the segment enters the bounds of a CSVisionBlocker's collider.
        /// </summary>
        bool FindBlocker(Vector3 from, Vector3 to, out Vector3 hit)
        {
            hit = to;
            if (levelRoot == null) return false;
            // Ray normalises its direction, so IntersectRay distances are in world units and
            // compare directly with the segment length.
            Ray ray = new Ray(from, to - from);
            float nearest = Vector3.Distance(from, to);
            bool found = false;
            // Gathered afresh on every call. GetComponentsInChildren without includeInactive skips
            // inactive objects.
            CSVisionBlocker[] blockers = levelRoot.GetComponentsInChildren<CSVisionBlocker>();
            for (int i = 0; i < blockers.Length; i++)
            {
                Collider c = blockers[i].GetComponent<Collider>();
                float d;
                // A rotated blocker blocks across its whole axis-aligned box. Blockers that start
                // past the target are ignored.
                if (c == null || !c.enabled || !c.bounds.IntersectRay(ray, out d) || d > nearest) continue;
                nearest = d;
                found = true;
            }
            if (found) hit = ray.GetPoint(nearest);
            return found;
        }

        IEnumerator ServiceErrorRoutine()
        {
            // Error matches neither Space branch, so further presses do nothing until the wait
            // ends.
            ritualState = CSRitualState.Error;
            lastError = DescribeMissing();
            audioBank.Play(CSSfxId.RitualErrorSoft);
            for (int i = 0; i < witnesses.Count; i++)
            {
                CSWitness w = witnesses[i];
                // Flashes each bench whose sight a blocker cut at the last recalculation, with one
                // puff sound per bench.
                if (w == null || w.seatedBench == null || !w.lastVisionBlocked) continue;
                w.seatedBench.FlashHighlight();
                audioBank.Play(CSSfxId.FaithBlockedPuff);
            }
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i] != null && !doors[i].IsReady()) doors[i].FlashHighlight();
            }
            yield return new WaitForSeconds(config.ritualErrorDuration);
            // Returning to Preparation and marking dirty makes the next Update judge readiness
            // again, because readiness changes during Error were not applied.
            ritualState = CSRitualState.Preparation;
            MarkDirty();
        }

        string DescribeMissing()
        {
            List<string> missing = new List<string>();
            // One level-wide believer count is compared with each door's requirement. Example: 2
            // believers and two unready doors each needing 3 give a single 2/3 entry, since equal
            // texts are added only once.
            int believers = CountBelievingWitnesses();
            for (int i = 0; i < doors.Count; i++)
            {
                CSDoor door = doors[i];
                if (door == null || door.IsReady()) continue;
                string text = "верующих " + believers + "/" + door.requiredFaithCount;
                if (door.requiredFaithCount > 0 && believers < door.requiredFaithCount && !missing.Contains(text)) missing.Add(text);
                for (int j = 0; j < door.requiredOaths.Count; j++)
                {
                    text = "нет клятвы " + CSOathUtility.GetName(door.requiredOaths[j]);
                    // Lists only real oaths that are still NotReady; Ready and Fulfilled oaths are
                    // not missing.
                    if (door.GetOathState(door.requiredOaths[j]) == CSOathState.NotReady && door.requiredOaths[j] != CSOathType.None && !missing.Contains(text)) missing.Add(text);
                }
            }
            return "Служба не готова: " + string.Join(", ", missing) + ".";
        }

        IEnumerator ServiceRoutine()
        {
            // RitualPlaying locks player interaction and Space for the whole wave.
            ritualState = CSRitualState.RitualPlaying;
            lastError = "";
            audioBank.Play(CSSfxId.RitualStart);
            if (statue != null) statue.Flash(1.5f);
            // A copy is needed because a recalculation during a wait clears and rebuilds
            // faithOrder.
            List<CSWitness> wave = new List<CSWitness>(faithOrder);
            for (int i = 0; i < wave.Count; i++)
            {
                // A destroyed witness is skipped without a sound or a wait.
                if (wave[i] == null) continue;
                audioBank.Play(CSSfxId.FaithWaveStep);
                if (wave[i].seatedBench != null) wave[i].seatedBench.FlashHighlight();
                yield return new WaitForSeconds(config.faithWaveStepDelay);
            }

            // Makes every believer Active. Readiness is left alone here because the state is
            // RitualPlaying.
            RecalculateFaith(true);
            bool oathFulfilled = false;
            for (int i = 0; i < doors.Count; i++)
            {
                CSDoor door = doors[i];
                if (door == null) continue;
                for (int j = 0; j < door.requiredOaths.Count; j++)
                {
                    // Checked before FulfillReadyOaths, so the sound marks only oaths newly
                    // fulfilled by this service.
                    if (!door.HasFulfilledOath(door.requiredOaths[j]) && IsOathReady(door.requiredOaths[j])) oathFulfilled = true;
                }
                door.FulfillReadyOaths();
                // A door opens only when it reports ready after its oaths are fulfilled.
                if (door.IsReady())
                {
                    door.Open();
                    door.PlayFulfilledFx();
                }
            }
            if (oathFulfilled) audioBank.Play(CSSfxId.OathFulfilled);
            for (int i = 0; i < bridges.Count; i++)
            {
                if (bridges[i] != null && bridges[i].IsRequirementReady()) bridges[i].Activate();
            }
            audioBank.Play(CSSfxId.RitualSuccessMmm);
            // ServiceActive allows the exit and keeps later recalculations at Active.
            ritualState = CSRitualState.ServiceActive;
        }

        public void CompleteCurrentLevel()
        {
            // Completed locks interaction at once, before the delay starts.
            ritualState = CSRitualState.Completed;
            StartCoroutine(CompleteRoutine());
        }

        IEnumerator CompleteRoutine()
        {
            yield return new WaitForSeconds(config.levelCompleteDelay);
            // After the last level the game stays completed and the HUD says so.
            if (currentLevel < LevelCount) LoadLevel(currentLevel + 1);
        }

        public CSBench FindBench(string id)
        {
            for (int i = 0; i < benches.Count; i++)
            {
                if (benches[i] != null && benches[i].benchId == id) return benches[i];
            }
            return null;
        }

        public bool IsOathReady(CSOathType type)
        {
            // None never counts. Any bench of this oath type with a believing seated witness makes
            // the oath ready, and Preview faith is enough.
            if (type == CSOathType.None) return false;
            for (int i = 0; i < benches.Count; i++)
            {
                CSBench b = benches[i];
                if (b != null && b.oathType == type && b.seatedWitness != null && b.seatedWitness.IsBelievingPreviewOrActive()) return true;
            }
            return false;
        }

        public CSOathState GetOathState(CSOathType type)
        {
            for (int i = 0; i < doors.Count; i++)
            {
                // Fulfilment at any door takes precedence over readiness.
                if (doors[i] != null && doors[i].HasFulfilledOath(type)) return CSOathState.Fulfilled;
            }
            return IsOathReady(type) ? CSOathState.Ready : CSOathState.NotReady;
        }

        public int CountBelievingWitnesses()
        {
            int count = 0;
            for (int i = 0; i < witnesses.Count; i++)
            {
                if (witnesses[i] != null && witnesses[i].IsBelievingPreviewOrActive()) count++;
            }
            return count;
        }

        public int CountFollowingWitnesses()
        {
            return player != null ? player.GetFollowingWitnesses().Count : 0;
        }

        public int GetFollowingIndex(CSWitness witness)
        {
            // Returns -1 when there is no player or when the witness is not an unseated follower.
            return player != null ? player.GetFollowingWitnesses().IndexOf(witness) : -1;
        }

        public bool IsBenchRequiredByAnyBridge(CSBench bench)
        {
            for (int i = 0; i < bridges.Count; i++)
            {
                // A null bench is never required.
                if (bench != null && bridges[i] != null && bridges[i].requiredBenchIds.Contains(bench.benchId)) return true;
            }
            return false;
        }

        public bool HasAnyActiveBridge()
        {
            for (int i = 0; i < bridges.Count; i++)
            {
                // A fading bridge still counts as active.
                if (bridges[i] != null && (bridges[i].state == CSBridgeState.Active || bridges[i].state == CSBridgeState.Fading)) return true;
            }
            return false;
        }

        /// <summary>
        /// True when the player stands over the bridge's collider on the XZ plane.
        /// </summary>
        public bool IsPlayerOnUnsafeBridgeArea(CSBridge bridge)
        {
            if (player == null || bridge == null || bridge.bridgeCollider == null) return false;
            Bounds b = bridge.bridgeCollider.bounds;
            Vector3 p = player.transform.position;
            // Height is ignored, and standing exactly on an edge counts as on the bridge.
            return p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z;
        }

        public void ReturnPlayerToSafePoint()
        {
            if (player == null) return;
            // The controller is turned off while teleporting so it does not undo the move.
            CharacterController cc = player.GetComponent<CharacterController>();
            if (cc != null) cc.enabled = false;
            player.transform.position = safePoint;
            if (cc != null) cc.enabled = true;
            // The message stays on the HUD until lastError is next cleared or replaced.
            lastError = "Вода! Капибара вернулась на безопасное место.";
        }

        public bool CanUseExit()
        {
            return ritualState == CSRitualState.ServiceActive;
        }

        void OnGUI()
        {
            // Lines stack 24 pixels apart from y = 10, with the level line always first.
            float y = 10f;
            HudLine(ref y, "Уровень " + currentLevel + "/" + LevelCount + ": " + DescribeState());
            // The prompt appears here only when the player has no TMP prompt text of its own.
            if (player != null && player.promptText == null && !string.IsNullOrEmpty(player.currentPrompt)) HudLine(ref y, player.currentPrompt);
            if (!string.IsNullOrEmpty(lastError)) HudLine(ref y, lastError);
            // Shown only after the last level, where CompleteRoutine loads nothing further.
            if (ritualState == CSRitualState.Completed && currentLevel >= LevelCount) HudLine(ref y, "Все уровни пройдены. Служба окончена, спасибо!");
        }

        static void HudLine(ref float y, string text)
        {
            GUI.Label(new Rect(10f, y, 900f, 24f), text);
            y += 24f;
        }

        string DescribeState()
        {
            switch (ritualState)
            {
                case CSRitualState.Ready: return "служба готова, жми Space";
                case CSRitualState.Error: return "служба не удалась";
                case CSRitualState.RitualPlaying: return "идёт служба";
                case CSRitualState.ServiceActive: return "служба проведена, иди к выходу";
                case CSRitualState.Completed: return "уровень пройден";
                // The default case covers Preparation.
                default: return "подготовка: рассади свидетелей";
            }
        }
    }
}
