/*
 * Builds each numbered puzzle level at runtime from code, under one root object parented to the
 * level manager or a given transform. BuildLevel stores the manager's material source in the
 * static mats field and lays down a walled 24 by 18 floor. It then runs one per-level builder,
 * which places the player, witnesses, statue, benches, doors, bridges, water, blockers and exit
 * through the helpers below. Each helper creates an object, adds its gameplay component, points it
 * back at the manager and, for most kinds, adds it to the manager's lists. Where the manager's
 * config holds a prefab, an instance of it becomes the visual with its physics stripped; otherwise
 * primitive shapes stand in. The camera is placed last because it reads the player that
 * CreatePlayer stored on the manager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public static class CSLevelFactory
    {
        /// <summary>
        /// Material source shared by every helper. Only BuildLevel assigns it, so the helpers must
        /// run after BuildLevel has set it, and a later build for another manager replaces it.
        /// </summary>
        private static CSMaterials mats;

        /// <summary>
        /// Returns the new level root, or null when no manager is given. Levels outside 1 to 9 get
        /// the level 1 layout, though the root name and the level label still carry the requested
        /// number. With placeCamera false the camera is left untouched.
        /// </summary>
        public static Transform BuildLevel(CSLevelManager manager, int level, Transform parentOverride = null, bool placeCamera = true)
        {
            // On this early return mats keeps whatever value an earlier build gave it.
            if (manager == null) return null;
            mats = manager.materials;

            // The "00" format pads to two digits: level 3 gives CS_Level_03 and level 12 gives
            // CS_Level_12.
            GameObject root = new GameObject("CS_Level_" + level.ToString("00"));
            // Stored on the manager before any child is built.
            manager.levelRoot = root.transform;
            // Parenting with worldPositionStays false, then zeroing position and rotation, puts
            // the root exactly on its parent, so every local position the builders use is measured
            // from that parent.
            root.transform.SetParent(parentOverride != null ? parentOverride : manager.transform, false);
            root.transform.localPosition = Vector3.zero;
            root.transform.localRotation = Quaternion.identity;

            // The base room comes first, so every level shares the same floor and walls before its
            // own pieces are added.
            CreateBaseScene(manager, root.transform, level);

            switch (level)
            {
                case 1: BuildLevel1(manager, root.transform); break;
                case 2: BuildLevel2(manager, root.transform); break;
                case 3: BuildLevel3(manager, root.transform); break;
                case 4: BuildLevel4(manager, root.transform); break;
                case 5: BuildLevel5(manager, root.transform); break;
                case 6: BuildLevel6(manager, root.transform); break;
                case 7: BuildLevel7(manager, root.transform); break;
                case 8: BuildLevel8(manager, root.transform); break;
                case 9: BuildLevel9(manager, root.transform); break;
                default: BuildLevel1(manager, root.transform); break;
            }

            // Runs after the level builder, since PlaceCamera reads manager.player to set the
            // follow target.
            if (placeCamera) PlaceCamera(manager);

            return root.transform;
        }

        /// <summary>
        /// The floor's centre is at y -0.02 and it is 0.08 thick, so its top sits at y 0.02, just
        /// under the 0.03 lift CreatePlayer gives the player.
        /// </summary>
        private static void CreateBaseScene(CSLevelManager manager, Transform parent, int level)
        {
            // Greybox floor and walls.
            CreateFloor(parent, new Vector3(0f, -0.02f, 0f), new Vector3(24f, 0.08f, 18f));

            // Walls are 2 high with their centre at y 1, so they span y 0 to 2. They sit at x ±12
            // and z ±9, the floor's half-width and half-depth, closing the room on all four sides.
            CreateWall(parent, new Vector3(0f, 1f, -9f), new Vector3(24f, 2f, 0.3f));
            CreateWall(parent, new Vector3(0f, 1f, 9f), new Vector3(24f, 2f, 0.3f));
            CreateWall(parent, new Vector3(-12f, 1f, 0f), new Vector3(0.3f, 2f, 18f));
            CreateWall(parent, new Vector3(12f, 1f, 0f), new Vector3(0.3f, 2f, 18f));

            // Hidden debug label near the far-left corner; CreateLabel deactivates it.
            CreateLabel(parent, "Level " + level, new Vector3(-10.8f, 0.05f, 8.2f), 0.5f, Color.white, true);
        }

        /// <summary>
        /// A door that asks for no oaths and a faith count of 1, with the exit pad 1.8 beyond it on
        /// the same z.
        /// </summary>
        private static void BuildLevel1(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8f, 0f, -5f));
            CreateWitness(m, p, "W1", new Vector3(-6f, 0f, -3f));

            CSStatue statue = CreateStatue(m, p, new Vector3(4f, 0f, 2f));
            // The statue's world position is the look target, because CreateBench turns the bench
            // toward a world point.
            CreateBench(m, p, "B1", CSOathType.None, new Vector3(0f, 0f, 2f), statue.transform.position);

            // false keeps the door's span along z, with its side walls running along z.
            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 2f), new List<CSOathType>(), 1, false);
            CreateExit(m, p, new Vector3(10.3f, 0f, 2f));
        }

        /// <summary>
        /// Same layout as level 1, but the statue is not used as the bench's look target.
        /// </summary>
        private static void BuildLevel2(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8f, 0f, -5f));
            CreateWitness(m, p, "W1", new Vector3(-6f, 0f, -3f));

            CreateStatue(m, p, new Vector3(4f, 0f, 2f));
            CSBench bench = CreateBench(m, p, "B1", CSOathType.None, new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 6f));
            // Replaces the rotation CreateBench derived from its look target, so the bench faces
            // world +z whatever that target was.
            bench.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);

            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 2f), new List<CSOathType>(), 1, false);
            CreateExit(m, p, new Vector3(10.3f, 0f, 2f));
        }

        /// <summary>
        /// Both benches face the statue. B_trap sits at x 0.3 on nearly the statue's z, with the
        /// Doubt_Column at x 2.2 between it and the statue, while B_clear faces the statue from
        /// (-2.8, -2.4), away from the column.
        /// </summary>
        private static void BuildLevel3(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8.2f, 0f, -6f));
            CreateWitness(m, p, "W1", new Vector3(-6.4f, 0f, -4.7f));

            CSStatue statue = CreateStatue(m, p, new Vector3(5f, 0f, 2.2f));
            CreateBench(m, p, "B_trap", CSOathType.None, new Vector3(0.3f, 0f, 2f), statue.transform.position);
            CreateBench(m, p, "B_clear", CSOathType.None, new Vector3(-2.8f, 0f, -2.4f), statue.transform.position);
            CreateBlocker(p, new Vector3(2.2f, 0f, 1.9f), new Vector3(1.6f, 3.2f, 1.6f), "Doubt_Column");

            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 2f), new List<CSOathType>(), 1, false);
            CreateExit(m, p, new Vector3(10.3f, 0f, 2f));
        }

        /// <summary>
        /// Two witnesses and three oath benches facing the statue. The door needs Water and Sun
        /// with a faith count of 0, so the Carrot oath is not among its requirements.
        /// </summary>
        private static void BuildLevel4(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8.4f, 0f, -6f));
            CreateWitness(m, p, "W1", new Vector3(-6.8f, 0f, -4.8f));
            CreateWitness(m, p, "W2", new Vector3(-6f, 0f, -6f));

            CSStatue statue = CreateStatue(m, p, new Vector3(2.4f, 0f, 0.4f));
            CreateBench(m, p, "B_water", CSOathType.Water, new Vector3(-3.2f, 0f, 2.1f), statue.transform.position);
            CreateBench(m, p, "B_sun", CSOathType.Sun, new Vector3(-3.1f, 0f, 0f), statue.transform.position);
            CreateBench(m, p, "B_carrot", CSOathType.Carrot, new Vector3(-0.9f, 0f, -3f), statue.transform.position);

            // Two required oaths give two marks above the door, at heights 2.75 and 2.30.
            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 0.4f), new List<CSOathType> { CSOathType.Water, CSOathType.Sun }, 0);
            CreateExit(m, p, new Vector3(10.3f, 0f, 0.4f));
        }

        /// <summary>
        /// Three witnesses and five oath benches. The door requires Water, Sun and Leaf, so its
        /// three marks sit at 2.75, 2.30 and 1.85, and the Stone and Carrot oaths are not among its
        /// requirements.
        /// </summary>
        private static void BuildLevel5(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8.7f, 0f, -6.2f));
            CreateWitness(m, p, "W1", new Vector3(-7.1f, 0f, -5f));
            CreateWitness(m, p, "W2", new Vector3(-6.2f, 0f, -6.2f));
            CreateWitness(m, p, "W3", new Vector3(-5.2f, 0f, -5f));

            CSStatue statue = CreateStatue(m, p, new Vector3(2.8f, 0f, 0.8f));
            CreateBench(m, p, "B_stone", CSOathType.Stone, new Vector3(-4.3f, 0f, -3.6f), statue.transform.position);
            CreateBench(m, p, "B_carrot", CSOathType.Carrot, new Vector3(-1f, 0f, -3.9f), statue.transform.position);
            CreateBench(m, p, "B_water", CSOathType.Water, new Vector3(-4.1f, 0f, 2.5f), statue.transform.position);
            CreateBench(m, p, "B_sun", CSOathType.Sun, new Vector3(-3.8f, 0f, 0.4f), statue.transform.position);
            CreateBench(m, p, "B_leaf", CSOathType.Leaf, new Vector3(-0.9f, 0f, 2.2f), statue.transform.position);

            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 0.8f), new List<CSOathType> { CSOathType.Water, CSOathType.Sun, CSOathType.Leaf }, 0);
            CreateExit(m, p, new Vector3(10.3f, 0f, 0.8f));
        }

        /// <summary>
        /// Only B1 faces the statue; B2 faces B1 instead. The Faith_Wall at x 1.8 stands between
        /// both benches (x -0.6 and -4.2) and the statue at x 5.
        /// </summary>
        private static void BuildLevel6(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8.3f, 0f, -6f));
            CreateWitness(m, p, "W1", new Vector3(-6.6f, 0f, -4.9f));
            CreateWitness(m, p, "W2", new Vector3(-5.8f, 0f, -6.1f));

            CSStatue statue = CreateStatue(m, p, new Vector3(5f, 0f, 4.3f));
            CSBench b1 = CreateBench(m, p, "B1", CSOathType.None, new Vector3(-0.6f, 0f, 3f), statue.transform.position);
            CreateBench(m, p, "B2", CSOathType.None, new Vector3(-4.2f, 0f, 0.7f), b1.transform.position);
            CreateBlocker(p, new Vector3(1.8f, 0f, 0.9f), new Vector3(0.7f, 2.6f, 4.8f), "Faith_Wall");

            // No oaths and a faith count of 2, so the door shows a FAITH x2 mark.
            CreateDoor(m, p, "D1", new Vector3(8.5f, 0f, 3f), new List<CSOathType>(), 2);
            CreateExit(m, p, new Vector3(10.3f, 0f, 3f));
        }

        /// <summary>
        /// Statue and benches sit south of a water strip across the room's middle. A bridge over
        /// the water is tied to bench B_bridge, and a north-south gate at z 6.5 leads to the exit
        /// at z 8.
        /// </summary>
        private static void BuildLevel7(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-8.2f, 0f, -6.2f));
            CreateWitness(m, p, "W1", new Vector3(-6.7f, 0f, -5f));
            CreateWitness(m, p, "W2", new Vector3(-5.8f, 0f, -6.2f));

            CSStatue statue = CreateStatue(m, p, new Vector3(-1.5f, 0f, -4.2f));
            CreateBench(m, p, "B_gate", CSOathType.None, new Vector3(-4.6f, 0f, -3.2f), statue.transform.position);
            CreateBench(m, p, "B_bridge", CSOathType.None, new Vector3(1.8f, 0f, -3.8f), statue.transform.position);

            // The water spans x -4.75 to 4.75 and z -1.1 to 1.9.
            CreateWater(p, new Vector3(0f, 0.02f, 0.4f), new Vector3(9.5f, 0.05f, 3f), m);
            // The bridge, 2.2 wide in x and 4.5 long in z (z -1.85 to 2.65), covers the water's
            // full 3 units of depth. Its id list names the bench it depends on.
            CreateBridge(m, p, "M1", new Vector3(0f, 0.08f, 0.4f), new Vector3(2.2f, 0.18f, 4.5f), new List<string> { "B_bridge" });
            // true turns the door's span to x and adds the long side walls set up in CreateDoor.
            CreateDoor(m, p, "D1", new Vector3(0f, 0f, 6.5f), new List<CSOathType>(), 2, true);
            CreateExit(m, p, new Vector3(0f, 0f, 8f));
        }

        /// <summary>
        /// Four witnesses. A three-bench chain leads from B3 through B2 and B1 to the statue in the
        /// north-west, with two chapel walls to its east, while a decoy pair along z -4 relates to
        /// the Leaf door.
        /// </summary>
        private static void BuildLevel8(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-9f, 0f, -6.2f));
            CreateWitness(m, p, "W1", new Vector3(-8f, 0f, -4.8f));
            CreateWitness(m, p, "W2", new Vector3(-7f, 0f, -6f));
            CreateWitness(m, p, "W3", new Vector3(-6f, 0f, -4.9f));
            CreateWitness(m, p, "W4", new Vector3(-5f, 0f, -6.1f));

            // Hidden chapel route.
            CSStatue statue = CreateStatue(m, p, new Vector3(-3.2f, 0f, 6.2f));
            // Each chain bench faces the one before it: B1 faces the statue, B2 faces B1 and B3
            // faces B2.
            CSBench b1 = CreateBench(m, p, "B1", CSOathType.None, new Vector3(-3.2f, 0f, 3.8f), statue.transform.position);
            CSBench b2 = CreateBench(m, p, "B2", CSOathType.None, new Vector3(-3.2f, 0f, 1.4f), b1.transform.position);
            CSBench b3 = CreateBench(m, p, "B3", CSOathType.None, new Vector3(-3.2f, 0f, -1.2f), b2.transform.position);
            // The two walls, at x 1.3 and x 3, each span z -4.3 to 1.3.
            CreateBlocker(p, new Vector3(1.3f, 0f, -1.5f), new Vector3(0.6f, 2.5f, 5.6f), "Chapel_Wall_Left");
            CreateBlocker(p, new Vector3(3f, 0f, -1.5f), new Vector3(0.6f, 2.5f, 5.6f), "Chapel_Wall_Right");

            // Decoy path.
            CreateBench(m, p, "B4_decoy", CSOathType.None, new Vector3(1.6f, 0f, -4f), p.TransformPoint(new Vector3(7.6f, 0f, -4f)));
            // B4_far carries the Leaf oath the door needs and faces B3, the chain's last bench.
            CreateBench(m, p, "B4_far", CSOathType.Leaf, new Vector3(-3.2f, 0f, -4f), b3.transform.position);
            // B4_decoy, made just above, faces this door: its target is this door's local spot
            // turned into a world point with TransformPoint, as CreateBench expects a world point.
            // The straight line from it at x 1.6 to the door at x 7.6 along z -4 runs through
            // Chapel_Wall_Right.
            CreateDoor(m, p, "D1", new Vector3(7.6f, 0f, -4f), new List<CSOathType> { CSOathType.Leaf }, 0);
            CreateExit(m, p, new Vector3(10f, 0f, -4f));
        }

        /// <summary>
        /// Five witnesses, a column near the statue, and two doors. D1 at z 3.2 and D_final at z
        /// -4.4 both require Water, Sun and Leaf, and only D_final has the exit and the water
        /// crossing beside it.
        /// </summary>
        private static void BuildLevel9(CSLevelManager m, Transform p)
        {
            CreatePlayer(m, p, new Vector3(-9.2f, 0f, -6.4f));
            CreateWitness(m, p, "W1", new Vector3(-8f, 0f, -5.2f));
            CreateWitness(m, p, "W2", new Vector3(-7f, 0f, -6.2f));
            CreateWitness(m, p, "W3", new Vector3(-6f, 0f, -5f));
            CreateWitness(m, p, "W4", new Vector3(-5f, 0f, -6f));
            CreateWitness(m, p, "W5", new Vector3(-4f, 0f, -5f));

            CSStatue statue = CreateStatue(m, p, new Vector3(0f, 0f, 6f));

            // The chain runs outward from the statue: B_sun faces the statue, B_chain faces B_sun,
            // B_leaf faces B_chain, B_bridge faces B_leaf and B_water faces B_bridge.
            CSBench bSun = CreateBench(m, p, "B_sun", CSOathType.Sun, new Vector3(-4.6f, 0f, 4.2f), statue.transform.position);
            CSBench bChain = CreateBench(m, p, "B_chain", CSOathType.None, new Vector3(-2f, 0f, 2f), bSun.transform.position);
            CSBench bLeaf = CreateBench(m, p, "B_leaf", CSOathType.Leaf, new Vector3(0.2f, 0f, 0.2f), bChain.transform.position);
            CSBench bBridge = CreateBench(m, p, "B_bridge", CSOathType.None, new Vector3(2.6f, 0f, -2f), bLeaf.transform.position);
            CreateBench(m, p, "B_water", CSOathType.Water, new Vector3(5.2f, 0f, -4.2f), bBridge.transform.position);
            // B_stone and B_carrot face the statue directly and are outside the chain.
            CreateBench(m, p, "B_stone", CSOathType.Stone, new Vector3(-0.8f, 0f, -3.8f), statue.transform.position);
            CreateBench(m, p, "B_carrot", CSOathType.Carrot, new Vector3(3.8f, 0f, 2.4f), statue.transform.position);

            CreateBlocker(p, new Vector3(2.2f, 0f, 3.4f), new Vector3(1.2f, 3f, 1.2f), "Final_Doubt_Column");
            CreateDoor(m, p, "D1", new Vector3(8.8f, 0f, 3.2f), new List<CSOathType> { CSOathType.Water, CSOathType.Sun, CSOathType.Leaf }, 0);

            // The water spans x 4.0 to 8.4 and z -5.5 to -3.3. The bridge over it spans x 3.8 to
            // 8.6, is 1.35 deep and depends on bench B_bridge.
            CreateWater(p, new Vector3(6.2f, 0.02f, -4.4f), new Vector3(4.4f, 0.05f, 2.2f), m);
            CreateBridge(m, p, "M1", new Vector3(6.2f, 0.08f, -4.4f), new Vector3(4.8f, 0.18f, 1.35f), new List<string> { "B_bridge" });

            CreateDoor(m, p, "D_final", new Vector3(8.8f, 0f, -4.4f), new List<CSOathType> { CSOathType.Water, CSOathType.Sun, CSOathType.Leaf }, 0);
            CreateExit(m, p, new Vector3(10.5f, 0f, -4.4f));
            CreateLabel(p, "W3 = узел службы: leaf + цепь", new Vector3(-3.1f, 0.05f, 0.4f), 0.34f, Color.yellow, true);
        }

        // -------------------------
        // Visual prefab support
        // -------------------------
        private static GameObject CreateVisualPrefabInstance(GameObject prefab, Transform parent, string name, Vector3 localPosition, Vector3 localEuler, Vector3 localScale, RuntimeAnimatorController animatorController)
        {
            // Returns null when the prefab or the parent is missing; the callers check for null
            // before reading an Animator or child objects from the result.
            if (prefab == null || parent == null) return null;

            GameObject inst = Object.Instantiate(prefab);
            inst.name = name;
            inst.transform.SetParent(parent, false);
            inst.transform.localPosition = localPosition;
            inst.transform.localRotation = Quaternion.Euler(localEuler);
            // A zero scale, the value of an unset Vector3 field, becomes 1, so the visual is not
            // collapsed to nothing.
            inst.transform.localScale = localScale == Vector3.zero ? Vector3.one : localScale;

            // Collision and movement come from the root objects this factory builds, so the
            // visual's own physics parts are removed.
            StripGameplayPhysicsFromVisual(inst);

            Animator anim = inst.GetComponentInChildren<Animator>(true);
            // The override applies only when an Animator exists under the instance, inactive ones
            // included, and a controller is given; otherwise the prefab's own controller stays.
            if (anim != null && animatorController != null) anim.runtimeAnimatorController = animatorController;

            return inst;
        }

        /// <summary>
        /// Removes every CharacterController, Rigidbody and Collider on the visual and its
        /// children, inactive ones included. In play mode the removals wait until the end of the
        /// frame, so the parts still exist for the rest of the current frame.
        /// </summary>
        private static void StripGameplayPhysicsFromVisual(GameObject visual)
        {
            if (visual == null) return;

            CharacterController[] ccs = visual.GetComponentsInChildren<CharacterController>(true);
            for (int i = 0; i < ccs.Length; i++) SafeDestroy(ccs[i]);

            Rigidbody[] rbs = visual.GetComponentsInChildren<Rigidbody>(true);
            for (int i = 0; i < rbs.Length; i++) SafeDestroy(rbs[i]);

            Collider[] cols = visual.GetComponentsInChildren<Collider>(true);
            for (int i = 0; i < cols.Length; i++) SafeDestroy(cols[i]);
        }

        /// <summary>
        /// Object.Destroy is meant for play mode and waits until the end of the frame, while
        /// DestroyImmediate removes the object at once in edit mode. A null object is ignored.
        /// </summary>
        private static void SafeDestroy(Object obj)
        {
            if (obj == null) return;
            if (Application.isPlaying) Object.Destroy(obj);
            else Object.DestroyImmediate(obj);
        }

        // -------------------------
        // Primitive factories
        // -------------------------
        private static GameObject CreatePrimitive(Transform parent, PrimitiveType type, string name, Vector3 pos, Vector3 scale, Material mat, bool withCollider = true, bool isTrigger = false)
        {
            // Unity's CreatePrimitive gives the object a mesh, a renderer and a matching collider;
            // the steps below keep or remove that collider.
            GameObject g = GameObject.CreatePrimitive(type);
            g.name = name;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = pos;
            g.transform.localRotation = Quaternion.identity;
            g.transform.localScale = scale;

            Renderer r = g.GetComponent<Renderer>();
            if (r != null && mat != null)
            {
                // sharedMaterial assigns the material without making a per-renderer copy, so every
                // object given the same material shows any change made to it. A null material
                // leaves the primitive's default one.
                r.sharedMaterial = mat;
            }

            Collider col = g.GetComponent<Collider>();
            // Collider removal uses the same play-mode and edit-mode split as SafeDestroy, and
            // isTrigger is applied only when the collider is kept.
            if (!withCollider && col != null)
            {
                if (Application.isPlaying) Object.Destroy(col);
                else Object.DestroyImmediate(col);
            }
            else if (col != null)
            {
                col.isTrigger = isTrigger;
            }

            return g;
        }

        private static void CreateFloor(Transform parent, Vector3 pos, Vector3 scale)
        {
            // The floor keeps its default collider, so the player stands on it; the key and
            // fallback colour go to mats.Get.
            CreatePrimitive(parent, PrimitiveType.Cube, "Greybox_Floor", pos, scale, mats.Get("floor", new Color(0.22f, 0.24f, 0.22f, 1f)));
        }

        private static void CreateWall(Transform parent, Vector3 pos, Vector3 scale)
        {
            CreatePrimitive(parent, PrimitiveType.Cube, "Greybox_Wall", pos, scale, mats.Get("wall", new Color(0.35f, 0.32f, 0.28f, 1f)));
        }

        private static CSPlayerController CreatePlayer(CSLevelManager m, Transform p, Vector3 pos)
        {
            // Builds the player root with a CharacterController and CSPlayerController, wires it
            // into the manager, and hangs either the config prefab or a primitive capybara under a
            // child visual root.
            GameObject root = new GameObject("PlayerCapybara");
            root.transform.SetParent(p, false);
            // The 0.03 lift puts the root just above the floor top at y 0.02.
            root.transform.localPosition = pos + Vector3.up * 0.03f;

            // With its centre at 0.75 and a height of 1.55, the capsule spans local y -0.025 to
            // 1.525; with the 0.03 lift its bottom is at 0.005. The radius is 0.48.
            CharacterController cc = root.AddComponent<CharacterController>();
            cc.height = 1.55f;
            cc.radius = 0.48f;
            cc.center = Vector3.up * 0.75f;

            CSPlayerController player = root.AddComponent<CSPlayerController>();
            player.manager = m;
            // Requires a manager: the player is stored on it and the player's position becomes the
            // safe point.
            m.player = player;
            // Read after the local position is set, so this is the world position including the
            // parent's placement.
            m.safePoint = root.transform.position;

            GameObject body = new GameObject("Visual_Capybara_Player");
            body.transform.SetParent(root.transform, false);
            body.transform.localPosition = Vector3.zero;
            body.transform.localRotation = Quaternion.identity;
            // Model parts go under this child, which the controller reaches through visualRoot;
            // the CharacterController stays on the root.
            player.visualRoot = body.transform;

            if (m != null && m.config != null && m.config.playerCapybaraPrefab != null)
            {
                GameObject visual = CreateVisualPrefabInstance(
                    m.config.playerCapybaraPrefab,
                    body.transform,
                    "PlayerPrefabVisual",
                    m.config.playerVisualLocalPosition,
                    m.config.playerVisualLocalEuler,
                    m.config.playerVisualLocalScale,
                    m.config.playerAnimatorController);

                // The Animator is searched for under the instance, inactive ones included;
                // CacheAnimator runs even when none was found.
                player.animator = visual != null ? visual.GetComponentInChildren<Animator>(true) : null;
                player.CacheAnimator();
            }
            else
            {
                // In this fallback model every part is made without a collider, so the
                // CharacterController is the player's only collision shape.
                Material playerMat = mats.Get("player", new Color(0.72f, 0.46f, 0.28f, 1f));
                // Compact side-view capybara silhouette.
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Player_Body_Horizontal", Vector3.up * 0.62f,
                    new Vector3(1.15f, 0.48f, 1.55f), playerMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Player_Head", Vector3.up * 0.82f + Vector3.forward * 0.82f,
                    new Vector3(0.62f, 0.48f, 0.58f), playerMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Player_Nose", Vector3.up * 0.84f + Vector3.forward * 1.22f,
                    new Vector3(0.25f, 0.16f, 0.18f), mats.Get("nose", new Color(0.15f, 0.09f, 0.06f, 1f)), false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Player_EarL", Vector3.up * 1.18f + Vector3.forward * 0.70f + Vector3.left * 0.28f,
                    new Vector3(0.18f, 0.18f, 0.18f), playerMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Player_EarR", Vector3.up * 1.18f + Vector3.forward * 0.70f + Vector3.right * 0.28f,
                    new Vector3(0.18f, 0.18f, 0.18f), playerMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Cylinder, "Player_Gold_Marker", Vector3.up * 1.65f,
                    new Vector3(0.48f, 0.04f, 0.48f), mats.Get("player_marker", new Color(1f, 0.82f, 0.16f, 0.85f), true), false);
                CreateText(body.transform, "YOU", Vector3.up * 2.05f, 0.22f, new Color(1f, 0.86f, 0.25f, 1f), true);
            }

            // The player is left with no prompt text.
            player.promptText = null;

            return player;
        }

        private static CSWitness CreateWitness(CSLevelManager m, Transform p, string id, Vector3 pos)
        {
            // Builds a witness root with CSWitness, registered in both the witness and the
            // interactable lists, plus a vision line, a blocked mark and a state icon.
            GameObject root = new GameObject("WitnessCapybara_" + id);
            root.transform.SetParent(p, false);
            root.transform.localPosition = pos;

            CSWitness w = root.AddComponent<CSWitness>();
            w.manager = m;
            w.witnessId = id;
            m.witnesses.Add(w);
            m.interactables.Add(w);

            GameObject body = new GameObject("Visual_Capybara_Witness");
            body.transform.SetParent(root.transform, false);
            body.transform.localPosition = Vector3.zero;
            body.transform.localRotation = Quaternion.identity;
            w.bodyRoot = body.transform;

            GameObject b;
            if (m != null && m.config != null && m.config.witnessCapybaraPrefab != null)
            {
                GameObject visual = CreateVisualPrefabInstance(
                    m.config.witnessCapybaraPrefab,
                    body.transform,
                    "WitnessPrefabVisual",
                    m.config.witnessVisualLocalPosition,
                    m.config.witnessVisualLocalEuler,
                    m.config.witnessVisualLocalScale,
                    m.config.witnessAnimatorController);

                w.animator = visual != null ? visual.GetComponentInChildren<Animator>(true) : null;
                w.CacheAnimator();
                // b is null when the prefab could not be made. The highlight list is then left
                // empty, and the highlight falls back to all the witness's renderers.
                b = visual;
            }
            else
            {
                Material witnessMat = mats.Get("witness", new Color(0.62f, 0.42f, 0.28f, 1f));
                b = CreatePrimitive(body.transform, PrimitiveType.Sphere, "Witness_Body_Horizontal", Vector3.up * 0.52f,
                    new Vector3(0.95f, 0.42f, 1.25f), witnessMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Witness_Head", Vector3.up * 0.70f + Vector3.forward * 0.66f,
                    new Vector3(0.50f, 0.38f, 0.46f), witnessMat, false);
                CreatePrimitive(body.transform, PrimitiveType.Sphere, "Witness_Nose", Vector3.up * 0.70f + Vector3.forward * 0.98f,
                    new Vector3(0.18f, 0.12f, 0.14f), mats.Get("nose", new Color(0.15f, 0.09f, 0.06f, 1f)), false);
                GameObject glow = CreatePrimitive(body.transform, PrimitiveType.Sphere, "WitnessGlow", Vector3.up * 0.62f,
                    new Vector3(1.25f, 0.7f, 1.55f), mats.Get("witness_glow", new Color(1f, 0.75f, 0.12f, 0.25f), true), false);
                // The glow and the IDLE text exist only in the fallback branch; with a prefab,
                // glowObject and emojiText are not assigned here.
                glow.SetActive(false);
                w.glowObject = glow;
                TMP_Text state = CreateText(body.transform, "IDLE", Vector3.up * 1.55f, 0.2f, Color.white, true);
                w.emojiText = state;
            }

            // The vision line starts with no points and disabled, so nothing is drawn until its
            // points are set and it is enabled.
            GameObject ray = new GameObject("VisionRay");
            ray.transform.SetParent(root.transform, false);
            ray.transform.localPosition = Vector3.zero;
            ray.transform.localRotation = Quaternion.identity;
            LineRenderer lr = ray.AddComponent<LineRenderer>();
            lr.material = mats.Get("line", Color.white);
            lr.positionCount = 0;
            lr.enabled = false;
            w.visionLine = lr;

            // Parented to the level root rather than the witness and placed at the witness's spot,
            // so it stays put if the witness root moves. It starts hidden.
            GameObject blocked = CreatePrimitive(p, PrimitiveType.Sphere, "VisionBlockedMark_" + id, pos, new Vector3(0.28f, 0.28f, 0.28f), mats.Get("blocked", new Color(1f, 0.15f, 0.12f, 1f)), false);
            blocked.SetActive(false);
            w.blockedMark = blocked;

            // In the fallback branch b is the body sphere alone, so only its renderer is
            // highlighted, not the head or nose. With a prefab, every active renderer under the
            // visual counts.
            w.highlightRenderers = b != null ? b.GetComponentsInChildren<Renderer>() : new Renderer[0];

            GameObject stateObj = new GameObject("StateIcon");
            stateObj.transform.SetParent(root.transform, false);
            stateObj.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            // The icon sits 1.6 above the witness root.
            stateObj.AddComponent<CSWitnessStateIcon>();

            return w;
        }

        private static CSStatue CreateStatue(CSLevelManager m, Transform p, Vector3 pos)
        {
            // Builds the statue and stores it as the manager's statue; a second CreateStatue call
            // in the same build would replace it.
            GameObject root = new GameObject("HolyCapybaraStatue");
            root.transform.SetParent(p, false);
            root.transform.localPosition = pos;

            CSStatue s = root.AddComponent<CSStatue>();
            m.statue = s;

            if (m != null && m.config != null && m.config.holyCapybaraStatuePrefab != null)
            {
                GameObject visual = CreateVisualPrefabInstance(
                    m.config.holyCapybaraStatuePrefab,
                    root.transform,
                    "HolyStatuePrefabVisual",
                    m.config.statueVisualLocalPosition,
                    m.config.statueVisualLocalEuler,
                    m.config.statueVisualLocalScale,
                    null);

                // Transform.Find with a plain name looks only at direct children, so a flash or
                // label nested deeper in the prefab is not found and the fallback is used.
                Transform flash = visual != null ? visual.transform.Find("StatueFlash") : null;
                if (flash != null)
                {
                    s.flashObject = flash.gameObject;
                }
                else
                {
                    GameObject fallbackFlash = CreatePrimitive(root.transform, PrimitiveType.Sphere, "StatueFlash", Vector3.up * 1.3f, new Vector3(2f, 2f, 2f), mats.Get("statue_flash", new Color(1f, 0.85f, 0.16f, 0.23f), true), false);
                    fallbackFlash.SetActive(false);
                    s.flashObject = fallbackFlash;
                }

                Transform label = visual != null ? visual.transform.Find("Label") : null;
                // If a Label child exists without a TMP_Text, labelText ends up null.
                if (label != null) s.labelText = label.GetComponent<TMP_Text>();
                else s.labelText = CreateText(root.transform, "ST", Vector3.up * 2.4f, 0.34f, Color.yellow, true);
            }
            else
            {
                // The fallback pedestal and body keep their colliders; the flash sphere has none
                // and starts hidden.
                CreatePrimitive(root.transform, PrimitiveType.Cylinder, "Pedestal", Vector3.up * 0.35f, new Vector3(1.4f, 0.35f, 1.4f), mats.Get("stone", new Color(0.55f, 0.53f, 0.48f, 1f)));
                CreatePrimitive(root.transform, PrimitiveType.Capsule, "StatueBody", Vector3.up * 1.25f, new Vector3(1f, 1.2f, 1f), mats.Get("statue", new Color(0.88f, 0.78f, 0.45f, 1f)));
                GameObject flash = CreatePrimitive(root.transform, PrimitiveType.Sphere, "StatueFlash", Vector3.up * 1.3f, new Vector3(2f, 2f, 2f), mats.Get("statue_flash", new Color(1f, 0.85f, 0.16f, 0.23f), true), false);
                flash.SetActive(false);
                s.flashObject = flash;

                s.labelText = CreateText(root.transform, "ST", Vector3.up * 2.4f, 0.34f, Color.yellow, true);
            }

            return s;
        }

        private static CSBench CreateBench(CSLevelManager m, Transform p, string id, CSOathType oath, Vector3 pos, Vector3 lookAt)
        {
            // Builds a bench facing a world-space look target, registers it as a bench and an
            // interactable, and adds its seat, back, arrow, label, ready pulse and fulfilled
            // flash.
            GameObject root = new GameObject("Bench_" + id);
            root.transform.SetParent(p, false);
            root.transform.localPosition = pos;

            // y is zeroed, so the bench only turns about the vertical axis.
            Vector3 dir = lookAt - root.transform.position;
            dir.y = 0f;
            // A target within 0.1 units horizontally (squared length under 0.01) gives no usable
            // direction, so world forward is used instead.
            if (dir.sqrMagnitude < 0.01f) dir = Vector3.forward;
            // The look target is a world point, so the direction runs from the bench's world
            // position and is set as a world rotation.
            root.transform.rotation = Quaternion.LookRotation(dir.normalized, Vector3.up);

            CSBench b = root.AddComponent<CSBench>();
            b.manager = m;
            b.benchId = id;
            b.oathType = oath;
            m.benches.Add(b);
            m.interactables.Add(b);

            // Seat, back and arrow all keep solid colliders. The arrow sits 0.9 ahead of the seat,
            // on the side that faces the look target.
            GameObject seat = CreatePrimitive(root.transform, PrimitiveType.Cube, "Seat", Vector3.up * 0.28f, new Vector3(1.45f, 0.18f, 0.55f), mats.Get("bench", new Color(0.42f, 0.23f, 0.11f, 1f)), true, false);
            CreatePrimitive(root.transform, PrimitiveType.Cube, "Back", Vector3.up * 0.65f + Vector3.back * 0.28f, new Vector3(1.45f, 0.7f, 0.15f), mats.Get("bench", new Color(0.42f, 0.23f, 0.11f, 1f)), true, false);
            CreatePrimitive(root.transform, PrimitiveType.Cube, "ForwardArrow", Vector3.up * 0.75f + Vector3.forward * 0.9f, new Vector3(0.18f, 0.08f, 0.75f), mats.Get("arrow", new Color(1f, 0.82f, 0.16f, 1f)), true, false);

            // A bench with no oath shows ROT; any other bench shows the symbol CSOathUtility gives
            // for its oath.
            TMP_Text text = CreateText(root.transform, oath == CSOathType.None ? "ROT" : CSOathUtility.GetSymbol(oath), Vector3.up * 1.2f, 0.38f, Color.white, true);
            b.labelText = text;

            // The pulse and the flash have no collider and start hidden.
            GameObject pulse = CreatePrimitive(root.transform, PrimitiveType.Cylinder, "OathReadyPulse", Vector3.up * 0.92f, new Vector3(1.85f, 0.025f, 1.85f), mats.Get("oath_ready_pulse", new Color(1f, 0.82f, 0.16f, 0.30f), true), false, false);
            pulse.SetActive(false);
            b.readyPulse = pulse;

            GameObject flash = CreatePrimitive(root.transform, PrimitiveType.Sphere, "OathFulfilledFlash", Vector3.up * 1.05f, new Vector3(1.45f, 0.32f, 1.45f), mats.Get("oath_fulfilled_flash", new Color(1f, 0.90f, 0.22f, 0.35f), true), false, false);
            flash.SetActive(false);
            b.fulfilledFlash = flash;

            // Only the seat's renderer is highlighted.
            b.highlightRenderers = seat.GetComponentsInChildren<Renderer>();

            return b;
        }

        private static CSDoor CreateDoor(CSLevelManager m, Transform p, string id, Vector3 pos, List<CSOathType> required, int minFaith, bool northSouthGate = false)
        {
            // Builds a door with its requirements, a solid visual cube whose collider becomes the
            // blocking collider, grey requirement marks, and two side walls flanking the opening.
            // The required list is stored by reference.
            GameObject root = new GameObject("Door_" + id);
            root.transform.SetParent(p, false);
            root.transform.localPosition = pos;

            CSDoor d = root.AddComponent<CSDoor>();
            d.manager = m;
            d.doorId = id;
            d.requiredOaths = required;
            d.requiredFaithCount = minFaith;
            m.doors.Add(d);

            // The 2.2 span runs along x for a north-south gate and along z otherwise, so the door
            // fills the gap between its side walls either way.
            Vector3 doorScale = northSouthGate ? new Vector3(2.2f, 2.5f, 1f) : new Vector3(1f, 2.5f, 2.2f);
            GameObject v = CreatePrimitive(root.transform, PrimitiveType.Cube, "DoorVisual", Vector3.up * 1.25f, doorScale, mats.Get("door", new Color(0.25f, 0.16f, 0.11f, 1f)));
            d.visualRoot = v.transform;
            d.blockingCollider = v.GetComponent<Collider>();

            // Door requirements are shown as 3D text marks.
            if (required.Count == 0 && minFaith > 0)
            {
                d.oathTexts.Add(CreateText(root.transform, "FAITH x" + minFaith, Vector3.up * 2.9f, 0.36f, Color.gray, true));
            }

            for (int i = 0; i < required.Count; i++)
            {
                // The marks stack downward 0.45 apart: with three oaths they sit at 2.75, 2.30 and
                // 1.85.
                Vector3 doorMarkOffset = Vector3.up * (2.75f - i * 0.45f) + Vector3.left * 0.05f;
                d.oathTexts.Add(CreateText(root.transform, CSOathUtility.GetSymbol(required[i]), doorMarkOffset, 0.36f, Color.gray, true));
            }

            if (northSouthGate)
            {
                // Side walls 10.7 wide centred 6.65 out reach from 1.3 to 12 from the door, the
                // room's side walls for a gate at x 0. With the door 2.2 wide, this closes the gap
                // on each side.
                CreatePrimitive(root.transform, PrimitiveType.Cube, "GateSideWall_Left", Vector3.up * 1.05f + Vector3.left * 6.65f, new Vector3(10.7f, 2.1f, 0.9f), mats.Get("gate_wall", new Color(0.30f, 0.27f, 0.23f, 1f)));
                CreatePrimitive(root.transform, PrimitiveType.Cube, "GateSideWall_Right", Vector3.up * 1.05f + Vector3.right * 6.65f, new Vector3(10.7f, 2.1f, 0.9f), mats.Get("gate_wall", new Color(0.30f, 0.27f, 0.23f, 1f)));
            }
            else
            {
                // Side walls 6.3 deep, centred 4.45 out, reach from 1.3 to 7.6 from the door along
                // z on each side; the door itself reaches 1.1 each way.
                CreatePrimitive(root.transform, PrimitiveType.Cube, "GateSideWall_Back", Vector3.up * 1.05f + Vector3.back * 4.45f, new Vector3(0.9f, 2.1f, 6.3f), mats.Get("gate_wall", new Color(0.30f, 0.27f, 0.23f, 1f)));
                CreatePrimitive(root.transform, PrimitiveType.Cube, "GateSideWall_Forward", Vector3.up * 1.05f + Vector3.forward * 4.45f, new Vector3(0.9f, 2.1f, 6.3f), mats.Get("gate_wall", new Color(0.30f, 0.27f, 0.23f, 1f)));
            }

            return d;
        }

        private static CSBridge CreateBridge(CSLevelManager m, Transform p, string id, Vector3 pos, Vector3 scale, List<string> requiredBenchIds)
        {
            // The bridge keeps a solid collider and starts in the Hidden state. Its bench id list
            // is stored by reference.
            GameObject g = CreatePrimitive(p, PrimitiveType.Cube, "Bridge_" + id, pos, scale, mats.Get("bridge", new Color(0.75f, 0.95f, 1f, 0.25f), true), true);
            CSBridge b = g.AddComponent<CSBridge>();
            b.manager = m;
            b.bridgeId = id;
            b.requiredBenchIds = requiredBenchIds;
            b.bridgeRenderer = g.GetComponent<Renderer>();
            b.bridgeCollider = g.GetComponent<Collider>();
            b.state = CSBridgeState.Hidden;
            m.bridges.Add(b);
            return b;
        }

        private static void CreateWater(Transform p, Vector3 pos, Vector3 scale, CSLevelManager m)
        {
            // Made with a solid collider and then switched to a trigger, so it does not stop
            // movement.
            GameObject g = CreatePrimitive(p, PrimitiveType.Cube, "WaterHazard", pos, scale, mats.Get("water", new Color(0.08f, 0.30f, 0.75f, 0.45f), true), true);
            Collider c = g.GetComponent<Collider>();
            if (c != null) c.isTrigger = true;
            g.AddComponent<CSWaterHazard>().manager = m;
            // The label is a child of the scaled water cube, so its 0.35 offset is scaled by the
            // cube's 0.05 height to about 0.02 in the parent's units. It starts hidden.
            CreateLabel(g.transform, "~~~", Vector3.up * 0.35f, 0.5f, new Color(0.7f, 0.9f, 1f), true);
        }

        private static void CreateBlocker(Transform p, Vector3 pos, Vector3 scale, string name)
        {
            // Raising the centre by half the height puts the blocker's base at pos.y: a 3.2 tall
            // column gets its centre at 1.6.
            GameObject g = CreatePrimitive(p, PrimitiveType.Cube, name, pos + Vector3.up * (scale.y * 0.5f), scale, mats.Get("blocker", new Color(0.28f, 0.28f, 0.32f, 1f)));
            g.AddComponent<CSVisionBlocker>();
            // As with the water label, this offset is in the cube's scaled space. The label starts
            // hidden.
            CreateLabel(g.transform, "X", Vector3.up * (scale.y * 0.55f + 0.25f), 0.22f, Color.red, true);
        }

        private static void CreateExit(CSLevelManager m, Transform p, Vector3 pos)
        {
            // The 0.08 thick pad is raised 0.04, so its base sits at pos. Its collider is a
            // trigger, so it does not block movement.
            GameObject g = CreatePrimitive(p, PrimitiveType.Cube, "Exit", pos + Vector3.up * 0.04f, new Vector3(1.7f, 0.08f, 1.7f), mats.Get("exit", new Color(0.2f, 0.85f, 0.25f, 0.6f), true), true, true);
            g.AddComponent<CSExitTrigger>().manager = m;
            CreateLabel(g.transform, "EXIT", Vector3.up * 0.25f, 0.22f, Color.green, true);
        }

        private static TextMeshPro CreateText(Transform parent, string text, Vector3 localPos, float size, Color color, bool billboard)
        {
            // Each text gets a centred, unwrapped TextMeshPro and, when billboard is set, the
            // CSTextBillboard component.
            GameObject g = new GameObject("Text_" + text);
            g.transform.SetParent(parent, false);
            g.transform.localPosition = localPos;
            TextMeshPro tmp = g.AddComponent<TextMeshPro>();
            tmp.text = text;
            // The font size is five times the size argument with a floor of 0.8: 0.22 gives 1.1,
            // while 0.1 would give 0.5 and is raised to 0.8.
            tmp.fontSize = Mathf.Max(0.8f, size * 5f);
            tmp.alignment = TextAlignmentOptions.Center;
            tmp.color = color;
            tmp.textWrappingMode = TextWrappingModes.NoWrap;
            if (billboard) g.AddComponent<CSTextBillboard>();
            return tmp;
        }

        private static TextMeshPro CreateLabel(Transform parent, string text, Vector3 localPos, float size, Color color, bool billboard)
        {
            // Debug label: created hidden.
            TextMeshPro tmp = CreateText(parent, text, localPos, size, color, billboard);
            // Renamed with a DebugLabel_ prefix and deactivated, so every label made this way
            // starts hidden.
            if (tmp != null)
            {
                tmp.gameObject.name = "DebugLabel_" + text;
                tmp.gameObject.SetActive(false);
            }
            return tmp;
        }

        private static void PlaceCamera(CSLevelManager m)
        {
            // When Camera.main finds no camera, a new one is made and tagged MainCamera, so the
            // next Camera.main lookup finds it.
            Camera cam = Camera.main;
            if (cam == null)
            {
                GameObject camObj = new GameObject("Main Camera");
                camObj.tag = "MainCamera";
                cam = camObj.AddComponent<Camera>();
            }

            // If this object has no listener, add one.
            if (cam.GetComponent<AudioListener>() == null)
            {
                cam.gameObject.AddComponent<AudioListener>();
            }

            // Both the orthographic size and the field of view are set; the orthographic flag
            // decides which one the camera uses.
            cam.orthographic = m.config.useOrthographic;
            cam.orthographicSize = m.config.orthographicSize;
            cam.fieldOfView = m.config.perspectiveFov;

            // Apply render settings once a camera exists.
            CSVisualEnvironment.Apply(m.config);

            CSCameraFollow follow = cam.GetComponent<CSCameraFollow>();
            // An existing follow component is reused, so repeated builds do not stack copies.
            if (follow == null) follow = cam.gameObject.AddComponent<CSCameraFollow>();
            follow.target = m.player != null ? m.player.transform : null;
            follow.offset = m.config.cameraOffset;
            follow.focusOffset = m.config.cameraFocusOffset;
            follow.followSpeed = m.config.cameraFollowSpeed;
            // Makes the follow component jump to its target instead of easing from its old place.
            follow.snapOnNextFrame = true;

            if (m.config.enableCinemachine)
            {
                bool cineLinked = CSCinemachineSupport.BindCamera(cam, follow.target, follow.offset, cam.orthographicSize);
                // When the Cinemachine binding succeeds, the follow component is turned off, so
                // only one system moves the camera; when it fails, the follow stays on.
                follow.enabled = !cineLinked;
            }
            else
            {
                // Without Cinemachine any existing rig is disabled, and the camera snaps to its
                // target at once.
                CSCinemachineSupport.DisableRigIfAny();
                follow.enabled = true;
                follow.SnapToTarget();
            }

            // Basic light fallback when the scene has no light.
            if (CSUnityFind.First<Light>(false) == null)
            {
                // Runs only when no light is found. The new light is created at the scene root,
                // outside the level root, so it stays after the level root is removed.
                GameObject g = new GameObject("Directional Light");
                Light l = g.AddComponent<Light>();
                l.type = LightType.Directional;
                l.intensity = 1f;
                g.transform.rotation = Quaternion.Euler(55f, -35f, 0f);
            }
        }
    }
}
