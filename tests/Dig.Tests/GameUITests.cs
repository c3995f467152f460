using System.Linq;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;

namespace Dig.Tests
{
    /// <summary>The in-game resource bar.</summary>
    public class GameUITests
    {
        /// <summary>
        /// The relic and map sprites sit under their backgrounds and the two buttons under
        /// MenuButtons. Every field is assigned before the frame runs.
        /// </summary>
        private static GameUIScript Bar()
        {
            GameUIScript ui = null;
            GameObjects.Load(() =>
            {
                GameObject root = Node("GameUI");
                ui = Add<GameUIScript>(root);
                GameObject bar = ui.ResourcesBackground = Node("ResourcesBackground", root);
                ui.Background = Sliced("Background", bar);
                ui.Background_Right = Sprite("Background_Right", bar);
                ui.Background_Map = Sprite("Background_Map", bar);
                ui.Map = Sprite("Map", ui.Background_Map.gameObject);
                ui.Background_Relic = Sprite("Background_Relic", bar);
                tk2dSprite[] relics = new[] { 1, 2, 3, 4 }.Select(i => Sprite("Relic" + i, ui.Background_Relic.gameObject)).ToArray();
                ui.Relic1 = relics[0];
                ui.Relic2 = relics[1];
                ui.Relic3 = relics[2];
                ui.Relic4 = relics[3];
                ui.GoldLabel = Text("GoldLabel", bar);
                ui.GoldLabelOutline = Text("GoldLabelOutline", bar);
                ui.CrystalLabel = Text("CrystalLabel", bar);
                ui.CrystalLabelOutline = Text("CrystalLabelOutline", bar);
                ui.GetMapEffect = Effect("GetMapEffect", bar);
                ui.GetRelicEffect = Effect("GetRelicEffect", bar);
                ui.MenuButtonsParent = Node("MenuButtons", root);
                ui.GameMenu_PauseButton = Button("GameMenu_Pause", ui.MenuButtonsParent, "GameButton").GetComponent<tk2dSprite>();
                ui.GameMenu_SpeedButton = Button("GameMenu_Speed", ui.MenuButtonsParent, "GameButton").GetComponent<tk2dSprite>();
            });
            // After this first frame the bar rests at (-170, 250, 0) and the speed button shows
            // its plain sprite, as the first test checks.
            Host.RunFrame();
            return ui;
        }

        private static bool[] Shown(GameUIScript ui)
        {
            // Returns whether each of the four relic slots is active, in order Relic1 to Relic4.
            return new[] { ui.Relic1, ui.Relic2, ui.Relic3, ui.Relic4 }.Select(relic => relic.gameObject.activeSelf).ToArray();
        }

        /// <summary>
        /// Marks the map found for level 9 and puts an "R" in column 1 of the first relics rows.
        /// The state's RelicCount is then set by hand from the layout's count.
        /// </summary>
        private static GameState RelicLevel(int relics)
        {
            Utils.playerSave.LevelData[9].MapFound = true;
            LevelDefinition level = new LevelDefinition(9);
            for (int i = 0; i < relics; i++)
                level.Rows[i] = new[] { "D", "R", "D", "D", "D" };
            GameState state = GameObjects.Play(level);
            state.RelicCount = level.GetRelicCount();
            return state;
        }

        [Fact]
        public void TheBarSlidesInWithTheRelicSlotsGoldAndButtons()
        {
            Fresh.App();
            GameState state = RelicLevel(3);
            GameUIScript ui = Bar();
            Assert.Equal(new Vector3(-170f, 250f, 0f), ui.ResourcesBackground.transform.localPosition);
            Assert.Equal("Interface_Button_FF", ui.GameMenu_SpeedButton.spriteName);

            ui.SetupResourcesBar();
            ui.SetupRelicUI();
            state.Gold = 212.9;
            state.Relic2 = true;
            ui.UpdateLabels();
            ui.ShowResourceBar(true);
            // Half a second into ShowResourceBar(true) the bar is part way between 250 and 0.
            // After another 0.6 seconds it has settled at y = 0.
            Host.RunSeconds(0.5f);
            Assert.InRange(ui.ResourcesBackground.transform.localPosition.y, 1f, 249f);
            Host.RunSeconds(0.6f);

            Assert.Equal(new Vector3(-170f, 0f, 0f), ui.ResourcesBackground.transform.localPosition);
            // With both the map and relic sections, the background is 341 wide and the right cap
            // sits at x = 341.
            Assert.Equal((341f, 341f), (ui.Background.dimensions.x, ui.Background_Right.transform.localPosition.x));
            Assert.Equal((true, true), (ui.Background_Relic.gameObject.activeSelf, ui.Map.gameObject.activeSelf));
            // Gold 212.9 is shown as "212", cut down rather than rounded, in both the label and
            // its outline. No crystals shows "0".
            Assert.Equal(("212", "212", "0"), (ui.GoldLabel.text, ui.GoldLabelOutline.text, ui.CrystalLabelOutline.text));
            // Only the held piece, Relic2, is shown, and its sprite names its place out of the
            // level's 3 relics.
            Assert.Equal(new[] { false, true, false, false }, Shown(ui));
            Assert.Equal("Interface_Status_Relic-2of3", ui.Relic2.spriteName);

            state.speedMode = state.Paused = true;
            ui.UpdateSpeedButtonSprite();
            ui.UpdatePauseButtonSprite();
            // Speed mode and pause each switch their button to the _Active sprite.
            Assert.Equal(("Interface_Button_FF_Active", "Interface_Button_Pause_Active"), (ui.GameMenu_SpeedButton.spriteName, ui.GameMenu_PauseButton.spriteName));
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void TheBarIsNarrowerWithoutTheMapOrInSurvival()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(2));
            GameUIScript ui = Bar();
            ui.SetupResourcesBar();
            ui.UpdateLabels();
            // Without the relic section the bar is 290 by 58. The map background stays visible,
            // but the map icon appears only once MapCollected is true.
            Assert.Equal(new Vector2(290f, 58f), ui.Background.dimensions);
            Assert.Equal(290f, ui.Background_Right.transform.localPosition.x);
            Assert.Equal((true, false, false), (ui.Background_Map.gameObject.activeSelf, ui.Background_Relic.gameObject.activeSelf, ui.Map.gameObject.activeSelf));
            state.MapCollected = true;
            ui.UpdateLabels();
            Assert.True(ui.Map.gameObject.activeSelf);

            GameObjects.Play(new LevelDefinition(-1));
            ui.SetupResourcesBar();
            // In survival the map section is dropped as well, narrowing the bar to 239.
            Assert.Equal((239f, 239f, false), (ui.Background.dimensions.x, ui.Background_Right.transform.localPosition.x, ui.Background_Map.gameObject.activeSelf));
            // Passing false puts the bar straight at its shown position (-170, 0, 0), with no
            // slide.
            ui.ShowResourceBar(false);
            Assert.Equal(new Vector3(-170f, 0f, 0f), ui.ResourcesBackground.transform.localPosition);
            ui.HideAllUI();
            Assert.Equal((false, false), (ui.ResourcesBackground.activeSelf, ui.MenuButtonsParent.activeSelf));
        }

        [Fact]
        public void RelicPiecesBecomeOneIconWhenAllAreHeldOrTheRelicIsOwned()
        {
            Fresh.App();
            GameState state = RelicLevel(2);
            GameUIScript ui = Bar();
            ui.SetupRelicUI();
            // With 2 relics, each piece sprite names its place out of 2.
            Assert.Equal("Interface_Status_Relic-1of2", ui.Relic1.spriteName);
            state.Relic1 = state.Relic2 = true;
            ui.UpdateLabels();
            // Once every piece is held, slot 1 shows the single active relic icon and slot 2 is
            // hidden.
            Assert.Equal("Interface_Status_Relic_Active", ui.Relic1.spriteName);
            Assert.False(ui.Relic2.gameObject.activeSelf);

            state = RelicLevel(4);
            ui.SetupRelicUI();
            Assert.Equal("Interface_Status_Relic-4of4", ui.Relic4.spriteName);
            state.Relic4 = true;
            ui.UpdateLabels();
            // With 4 relics and only the fourth held, only slot 4 is shown.
            Assert.Equal(new[] { false, false, false, true }, Shown(ui));

            Utils.playerSave.LevelData[9].Relic = true;
            state = GameObjects.Play(new LevelDefinition(9));
            ui.UpdateLabels();
            // An owned relic for the level shows the single active icon in slot 1 and hides the
            // other three slots.
            Assert.Equal(new[] { true, false, false, false }, Shown(ui));
            Assert.Equal("Interface_Status_Relic_Active", ui.Relic1.spriteName);
        }
    }
}
