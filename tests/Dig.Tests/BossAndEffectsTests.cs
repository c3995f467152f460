/*
 * Drives single game pieces in scenes built by hand: inside GameObjects.Load the SceneKit helpers
 * Node, Add, Sprite and Effect make objects, components, sprites and particle effects, and each
 * test wires the fields a piece reads before calling it and running frames. Covered are the boss
 * projectile against towers, the boss tile's rows and dug state, the stone background's layers,
 * the power orb's placement and pulse, the stars' fades and the blur's growing and falling back.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;

namespace Dig.Tests
{
    /// <summary>The boss projectile and tiles, the power orb, the stone background, the stars and the blur.</summary>
    public class BossAndEffectsTests
    {
        /// <summary>
        /// Builds a ground tile at height −300 under ground with an Earth tower child; orb decides
        /// whether that tower holds a power crystal.
        /// </summary>
        private static GroundTileScript TileWithTower(GameObject ground, float x, bool orb)
        {
            GroundTileScript tile = GameObjects.Tile(1, new Vector3(x, -300f, 0f), ground);
            tile.Tower = Add<TowerScript>(Node("Tower", tile.gameObject));
            tile.Tower.Type = Utils.TowerType.Earth;
            tile.Tower.hasPowerCrystal = orb;
            return tile;
        }

        [Fact]
        public void TheBossProjectileFliesToATowerAndDestroysItLeavingItsOrb()
        {
            Fresh.App();
            // Two Earth towers are bought so the built count can fall by one per destroyed tower,
            // from 2 to 1 to 0.
            GameState state = GameObjects.Play(new LevelDefinition(1));
            state.BuyTower(Utils.TowerType.Earth, 100);
            state.BuyTower(Utils.TowerType.Earth, 100);
            state.speedMode = true;
            // The prefab gets the projectile component, its sprite and two effects and is then
            // switched off; each projectile below is an instance of it.
            GameObject prefab = Host.Prefab("BossProjectile");
            BossProjectile original = Add<BossProjectile>(prefab);
            original.ProjectileSprite = Sprite("ProjectileSprite", prefab);
            original.Effect1 = Effect("Effect1", prefab);
            original.Effect2 = Effect("Effect2", prefab);
            prefab.SetActive(false);
            Game game = null;
            GameObject ground = null;
            GroundTileScript left = null, right = null;
            GameObjects.Load(() =>
            {
                game = Add<Game>(Node("Game"));
                ground = Node("Ground");
                left = TileWithTower(ground, -100f, true);
                right = TileWithTower(ground, 100f, false);
            });
            TowerScript tower = left.Tower;
            BossProjectile projectile = Object.Instantiate(prefab).GetComponent<BossProjectile>();

            // Sent at the left tile with true, the shot sets out from x 550, y 350 at depth −1
            // toward the tile at (−100, −300).
            projectile.Activate(left, ground.transform, game, true);
            Assert.Equal(new Vector3(550f, 350f, -1f), projectile.transform.localPosition);
            Assert.Equal("Effects_Boss_Destroyer_Powerorb", projectile.ProjectileSprite.spriteName);
            Host.RunSeconds(0.2f);
            // At 0.2 s it has covered 325 of the 650 in x, half the way, and the tower is still
            // standing.
            Assert.Equal(225f, projectile.transform.localPosition.x, 2);
            Assert.Same(tower, left.Tower);

            // By 0.5 s in all it has landed on the tile: the tower is destroyed, the built count
            // drops to 1, the tower's orb is kept as one power crystal and gold stays 0.
            Host.RunSeconds(0.3f);
            Assert.Null(left.Tower);
            Assert.DoesNotContain(tower.gameObject, Host.Objects());
            Assert.Equal((1, 1, 0d), (state.earthBuilt, state.PowerCrystals, state.Gold));
            Assert.Equal(new Vector3(-100f, -300f, 0f), projectile.transform.localPosition);
            // On landing the first effect has stopped, the sprite is fully transparent and the
            // projectile component is removed; the object itself is destroyed within the next 0.6
            // s.
            Assert.Equal((false, 0f), (projectile.Effect1.isPlaying, projectile.ProjectileSprite.color.a));
            GameObject flown = projectile.gameObject;
            Assert.Null(flown.GetComponent<BossProjectile>());
            Host.RunSeconds(0.6f);
            Assert.DoesNotContain(flown, Host.Objects());

            BossProjectile second = Object.Instantiate(prefab).GetComponent<BossProjectile>();
            // Sent with false, the second shot starts on the other side at x −550 with the plain
            // projectile sprite turned 90°; its tower held no orb, so power crystals stay at 1.
            second.Activate(right, ground.transform, game, false);
            Assert.Equal(new Vector3(-550f, 350f, -1f), second.transform.localPosition);
            Assert.Equal((90f, "Effects_Boss_Destroyer_Projectile"), (second.ProjectileSprite.transform.localEulerAngles.z, second.ProjectileSprite.spriteName));
            Host.RunSeconds(0.5f);
            Assert.Null(right.Tower);
            Assert.Equal((0, 1), (state.earthBuilt, state.PowerCrystals));
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void BossAndStoneTilesTakeTheirRowsShadeAndDepth()
        {
            Fresh.App();
            BossTileScript tile = null;
            GroundTileBackgroundScript stone = null;
            // Seven roof sprites are made but only the first five go into Roof; the check after
            // SetY(3) still expects all seven to change.
            string[] roofs = { "Roof00", "Roof01", "Roof02", "Roof03", "Roof04", "RoofLeft", "RoofRight" };
            GameObjects.Load(() =>
            {
                GameObject node = Node("BossTile");
                tile = Add<BossTileScript>(node);
                tile.Roof = roofs.Select(name => Sprite(name, node).gameObject).ToArray().Take(5).ToArray();
                tile.DugSprite = Sprite("DugSprite", node);
                tile.BackgroundRow0_Dark = Node("BackgroundRow0", node);
                tile.BackgroundRow1_Light = Node("BackgroundRow1", node);
                tile.BackgroundRow2_Dark = Node("BackgroundRow2", node);
                tile.BackgroundRow3_Light = Node("BackgroundRow3", node);
                Effect("BossFogLeft", node).Play();
                Effect("BossFogRight", node).Play();
                stone = Add<GroundTileBackgroundScript>(Node("GroundTileBackground"));
                stone.Prefab_DirtUnderlaySprite = Host.Prefab("DirtUnderlay");
                Add<tk2dSprite>(stone.Prefab_DirtUnderlaySprite);
            });
            Host.RunFrame();
            // After the first frame the dug sprite is hidden.
            Assert.False(tile.DugSprite.gameObject.activeSelf);

            // Row 3 gives the dark -D sprites and row 4 the light -L ones, and the background rows
            // move with the row.
            tile.SetY(3);
            Assert.All(roofs, name => Assert.Equal("Dirt_Cavern-Dirt-Top-D", Host.Find(name).GetComponent<tk2dSprite>().spriteName));
            Assert.Equal(("Dirt_Cavern-Opening-D", 0f), (tile.DugSprite.spriteName, tile.BackgroundRow1_Light.transform.localPosition.y));
            tile.SetY(4);
            Assert.Equal("Dirt_Cavern-Dirt-Top-L", Host.Find("RoofRight").GetComponent<tk2dSprite>().spriteName);
            Assert.Equal((-100f, 100f), (tile.BackgroundRow2_Dark.transform.localPosition.y, tile.BackgroundRow3_Light.transform.localPosition.y));

            // Dug at index 2 and x 150: the dug sprite shows at x 150, Roof[2] is hidden while
            // Roof[1] stays, the left fog is switched off and the right fog stops playing.
            tile.SetDug(true, 2, 150f);
            Assert.Equal((true, 150f), (tile.DugSprite.gameObject.activeSelf, tile.DugSprite.transform.localPosition.x));
            Assert.Equal(new[] { true, false }, new[] { tile.Roof[1].activeSelf, tile.Roof[2].activeSelf });
            Assert.False(Host.Find("BossFogLeft").activeSelf);
            Assert.False(Host.Find("BossFogRight").GetComponent<ParticleSystem>().isPlaying);
            tile.SetDug(false, 2, 0f);
            Assert.False(tile.DugSprite.gameObject.activeSelf);

            // Each call adds one layer, and both depths fit z = −n × 0.0001: 50 gives −0.005 and 7
            // gives −0.0007.
            stone.CreateStoneBackground(50);
            stone.CreateStoneBackground(7);
            Transform first = stone.transform.GetChild(0);
            Assert.Equal((2, "Dirt_Stone-BG-01", true), (stone.transform.childCount, first.GetComponent<tk2dSprite>().spriteName, first.gameObject.activeInHierarchy));
            Assert.Equal(new Vector3(0f, 0f, -0.005f), first.localPosition);
            Assert.Equal(-0.0007f, stone.transform.GetChild(1).localPosition.z, 6);
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void ThePowerOrbPulsesWithTheGameSpeedAndSitsOnItsBase()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            TowerPowerOrbScript orb = null;
            GameObjects.Load(() =>
            {
                GameObject node = Node("TowerPowerOrb");
                orb = Add<TowerPowerOrbScript>(node);
                orb.BaseExtension = Sprite("BaseExtension", node);
                orb.BaseCover = Sprite("BaseCover", node);
                orb.PowerOrb = Sprite("PowerOrb", node).gameObject;
                // Given z −2 so the checks can see that placing the orb keeps its depth.
                orb.PowerOrb.transform.localPosition = new Vector3(0f, 0f, -2f);
                orb.BasePowerOrbPulse = Sprite("BasePowerOrbPulse", node);
            });
            // The large base moves the orb to (23, 24) and the small one to x 19, each with its
            // own base sprites.
            orb.PositionPowerOrb(true);
            Assert.Equal(("Towers_Base-PowerOrb-Large-Bottom", "Towers_Base-Large-PowerOrb"), (orb.BaseExtension.spriteName, orb.BasePowerOrbPulse.spriteName));
            Assert.Equal(new Vector3(23f, 24f, -2f), orb.PowerOrb.transform.localPosition);
            orb.PositionPowerOrb(false);
            Assert.Equal(("Towers_Base-PowerOrb-Small-Top", 19f), (orb.BaseCover.spriteName, orb.PowerOrb.transform.localPosition.x));

            // At normal speed the pulse's alpha is 0.5, near 1, then 0.5 again after one, two and
            // three seconds; a pause holds it exactly, and speed mode takes it below 0.01 within
            // 0.4 s.
            Host.RunSeconds(1f);
            Assert.Equal(0.5f, orb.BasePowerOrbPulse.color.a, 2);
            Host.RunSeconds(1f);
            Assert.True(orb.BasePowerOrbPulse.color.a > 0.99f);
            Host.RunSeconds(1f);
            Assert.Equal(0.5f, orb.BasePowerOrbPulse.color.a, 1);
            state.Paused = true;
            float held = orb.BasePowerOrbPulse.color.a;
            Host.RunSeconds(1f);
            Assert.Equal(held, orb.BasePowerOrbPulse.color.a);
            state.Paused = false;
            state.speedMode = true;
            Host.RunSeconds(0.4f);
            Assert.True(orb.BasePowerOrbPulse.color.a < 0.01f);
        }

        [Fact]
        public void TheStarsFadeToTheirOwnAlphaAndBack()
        {
            Fresh.App();
            tk2dSprite bright = null, dim = null;
            BackgroundStars stars = null;
            GameObjects.Load(() =>
            {
                GameObject node = Node("BackgroundStars");
                bright = Sprite("Star1", node);
                bright.color = new Color(1f, 0.9f, 0.8f, 0.8f);
                dim = Sprite("Star2", node);
                dim.color = new Color(1f, 1f, 1f, 0.4f);
                stars = Add<BackgroundStars>(node).Wire("Stars", new[] { bright, dim });
            });
            Host.RunFrame();
            // Fading out takes about 0.6 s and ends at white with alpha 0, dropping the bright
            // star's tint as well as its alpha.
            stars.FadeOut();
            Host.RunSeconds(0.3f);
            Assert.InRange(bright.color.a, 0.1f, 0.7f);
            Host.RunSeconds(0.3f);
            Assert.Equal((new Color(1f, 1f, 1f, 0f), 0f), (bright.color, dim.color.a));

            // A fade-out that cuts a fade-in short does not jump to 0, and a later full fade-in
            // restores each star's own alpha, 0.8 and 0.4.
            stars.FadeIn();
            Host.RunSeconds(0.3f);
            stars.FadeOut();
            Host.RunFrame();
            Assert.InRange(bright.color.a, 0.7f, 0.8f);
            stars.FadeIn();
            Host.RunSeconds(0.6f);
            Assert.Equal((0.8f, 0.4f), (bright.color.a, dim.color.a));
        }

        [Fact]
        public void TheBlurGrowsToItsSizeAndFallsBackToThree()
        {
            Fresh.App();
            BlurController controller = null;
            BlurOptimized blur = null;
            GameObjects.Load(() =>
            {
                GameObject camera = Node("GameCamera");
                blur = Add<BlurOptimized>(camera);
                controller = Add<BlurController>(Node("BlurController"));
                controller.Blur = blur;
                controller.BlurSize = 10f;
                controller.ParentGameObject = camera;
            });

            // Growing from 3 toward 10, the blur is at 6.5 after 0.5 s, halfway, since 3 + (10 −
            // 3) × 0.5 = 6.5.
            controller.ShowBlur(true);
            Host.RunSeconds(0.5f);
            Assert.Equal(6.5f, blur.blurSize, 2);
            Host.RunSeconds(0.6f);
            Assert.InRange(blur.blurSize, 9.99f, 10.3f);

            // Hiding animates back the same way, halfway down to 3 after 0.5 s.
            controller.HideBlur(true);
            Host.RunSeconds(0.5f);
            Assert.Equal(6.5f, blur.blurSize, 2);
            // With false, hiding sets 3 at once without a frame being run, and showing has reached
            // exactly 10 after 1 s.
            controller.ShowBlur(false);
            Host.RunSeconds(1f);
            Assert.Equal(10f, blur.blurSize);
            controller.HideBlur(false);
            Assert.Equal(3f, blur.blurSize);
        }
    }
}
