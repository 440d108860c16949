/*
 * Checks supporting parts of the built scene: shared and transparent materials, camera and ambient
 * colours from the config, text that turns to the camera, the witness state icon drawn from config
 * sprites, and configured prefabs replacing the primitive bodies along with an animator parameter.
 * Tests change manager.config, then run frames or Load so the change is picked up.
 */
using System.Linq;
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CapybaraServicePrototype.Tests
{
    public class SupportTests : GameTest
    {
        [Fact]
        public void MaterialsAreSharedPerKeyAndTransparentWhenAsked()
        {
            // Every wall renderer shares one opaque material (render queue not 3000). The exit's
            // material is transparent, with queue 3000 and the transparent surface keyword.
            Material[] walls = manager.levelRoot.GetComponentsInChildren<Renderer>()
                .Where(r => r.name == "Greybox_Wall").Select(r => r.sharedMaterial).Distinct().ToArray();
            Assert.Single(walls);
            Assert.NotEqual(3000, walls[0].renderQueue);
            Material exit = manager.levelRoot.Find("Exit").GetComponent<Renderer>().sharedMaterial;
            Assert.Equal(3000, exit.renderQueue);
            Assert.True(exit.IsKeywordEnabled("_SURFACE_TYPE_TRANSPARENT"));
            Assert.Equal(manager.config.backgroundColor, Camera.main.backgroundColor);
            Assert.Equal(manager.config.ambientColor, RenderSettings.ambientLight);
        }

        [Fact]
        public void TextsTurnToTheCamera()
        {
            Transform text = Player.GetComponentInChildren<CSTextBillboard>().transform;
            // After 30 frames of walking the camera has moved, and the text still points along the
            // camera-to-text line to within half a degree.
            Hold(30, Key.D);
            Vector3 toText = (text.position - Camera.main.transform.position).normalized;
            Assert.True(Vector3.Angle(toText, text.forward) < 0.5f);
        }

        [Fact]
        public void TheStateIconShowsTheConfiguredSpriteOrHides()
        {
            CSConfig config = manager.config;
            Texture2D texture = new Texture2D(1, 1);
            config.witnessIdleIcon = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            config.witnessFollowIcon = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            config.witnessBelieveIcon = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            config.witnessRitualIcon = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            SpriteRenderer icon = Witness("W1").GetComponentInChildren<SpriteRenderer>();

            // The icon follows the witness state: idle, then following after the call, believe
            // once seated, and ritual once Space starts the service.
            Frames(1);
            Assert.Same(config.witnessIdleIcon, icon.sprite);
            Witness("W1").Interact(Player);
            Frames(1);
            Assert.Same(config.witnessFollowIcon, icon.sprite);
            Seat("W1", "B1");
            Frames(1);
            Assert.Same(config.witnessBelieveIcon, icon.sprite);
            Tap(Key.Space);
            Assert.Same(config.witnessRitualIcon, icon.sprite);
            Assert.True(icon.enabled);

            // With the ritual sprite cleared, the next frame hides the icon instead of keeping the
            // old sprite.
            config.witnessRitualIcon = null;
            Frames(1);
            Assert.False(icon.enabled);
        }

        [Fact]
        public void ConfiguredPrefabsReplaceThePrimitives()
        {
            GameObject prefab = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            // The prefab brings its own capsule collider and an Animator, and the controller
            // declares the Bool IsMoving.
            prefab.AddComponent<Animator>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.parameters.Add(new AnimatorControllerParameter { name = "IsMoving", type = AnimatorControllerParameterType.Bool });
            manager.config.playerCapybaraPrefab = prefab;
            manager.config.witnessCapybaraPrefab = prefab;
            manager.config.holyCapybaraStatuePrefab = prefab;
            manager.config.playerAnimatorController = controller;
            // Load rebuilds level 1 so the changed config is used.
            Load(1);

            Transform visual = Player.visualRoot.Find("PlayerPrefabVisual");
            Assert.NotNull(visual);
            // The instanced visual keeps no colliders, inactive ones included, so the capsule's
            // collider is gone from the player's body.
            Assert.Empty(visual.GetComponentsInChildren<Collider>(true));
            Assert.Same(controller, Player.animator.runtimeAnimatorController);
            Assert.NotNull(Witness("W1").bodyRoot.Find("WitnessPrefabVisual"));
            Assert.NotNull(manager.statue.transform.Find("HolyStatuePrefabVisual"));

            // IsMoving is true while D is held and false one frame after release.
            keyboard.Press(Key.D);
            Frames(2);
            Assert.True(Player.animator.GetBool("IsMoving"));
            keyboard.ReleaseAll();
            Frames(1);
            Assert.False(Player.animator.GetBool("IsMoving"));
        }
    }
}
