/*
 * Checks the two wave caption animations, ActionShield and ActionTextScript, on hand-built scene
 * objects inside a running level. Shield and Caption create each component with the child
 * transforms and TextMeshPro labels it animates, and Caption can leave the shadow label null. Each
 * test plays a caption, steps time with Host.RunSeconds and reads local positions to follow its
 * slide across the screen, pausing GameState to show that the motion holds. Both tests end by
 * checking that no errors were logged.
 */
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;

namespace Dig.Tests
{
    /// <summary>The wave captions.</summary>
    public class WaveCaptionTests
    {
        /// <summary>
        /// Builds a shield whose wave text and outline labels are children of the Wave sprite, so
        /// they move with it while the Bars sprite moves separately.
        /// </summary>
        private static ActionShield Shield(string name)
        {
            GameObject root = Node(name);
            ActionShield shield = Add<ActionShield>(root);
            shield.BarsTransform = Sprite("Bars", root).transform;
            shield.WaveTranform = Sprite("Wave", root).transform;
            shield.WaveText = Label("WaveText", shield.WaveTranform.gameObject).GetComponent<TextMeshPro>();
            shield.WaveTextOutline = Label("WaveTextOutline", shield.WaveTranform.gameObject).GetComponent<TextMeshPro>();
            return shield;
        }

        /// <summary>
        /// Builds a caption; with shadow false, WaveTextShadow stays null, and the plain caption
        /// below plays with it that way.
        /// </summary>
        private static ActionTextScript Caption(bool shadow)
        {
            GameObject root = Node("ActionText");
            ActionTextScript caption = Add<ActionTextScript>(root);
            caption.ActionLabel = Node("ActionLabel", root);
            caption.ActionBars = Sprite("ActionBars", root).gameObject;
            caption.WaveText = Label("ActionText", caption.ActionLabel).GetComponent<TextMeshPro>();
            caption.WaveTextShadow = shadow ? Label("ActionTextShadow", caption.ActionLabel).GetComponent<TextMeshPro>() : null;
            return caption;
        }

        [Fact]
        public void AWaveShieldCrossesTheScreenAndHandsOverToItsLinkedShield()
        {
            Fresh.App();
            Fresh.Boot();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            ActionShield first = null, second = null;
            GameObjects.Load(() =>
            {
                first = Shield("ActionShield");
                second = Shield("ActionShieldBoss");
                first.LinkedActionShield = second;
            });
            Host.RunFrame();
            // After one frame the bars wait off-screen at x 640.
            Assert.Equal(new Vector3(640f, 0f, 0.001f), first.BarsTransform.localPosition);
            // Play before SetupReadyForPlay does nothing: the shield stays idle with empty text.
            first.Play(true);
            Assert.Equal((false, string.Empty), (first.Playing, first.WaveText.text));

            first.SetupReadyForPlay("Wave 3", false);
            // The linked shield is prepared with an unlock key and true, which turns the key into
            // its message text.
            second.SetupReadyForPlay("Unlock/Chapter2", true);
            first.Play(true);
            Assert.Equal(("Wave 3", "Wave 3"), (first.WaveText.text, first.WaveTextOutline.text));
            Assert.Equal("WaveTextWhoosh", Utils.gameAudioManager.SoundSource.lastOneShot.name);
            // After 1 s the wave is within 15 of the centre, and the bars mirror its x, moving the
            // opposite way.
            Host.RunSeconds(1f);
            Assert.InRange(first.WaveTranform.localPosition.x, -15f, 15f);
            Assert.Equal(-first.WaveTranform.localPosition.x, first.BarsTransform.localPosition.x);
            // While paused, the wave keeps its position over 3 s.
            state.Paused = true;
            Vector3 held = first.WaveTranform.localPosition;
            Host.RunSeconds(3f);
            Assert.Equal(held, first.WaveTranform.localPosition);
            state.Paused = false;

            // After 1.6 s of unpaused time the first shield is still playing; by 1.8 s it has
            // stopped and handed over to the linked shield, which is no longer marked ready.
            Host.RunSeconds(0.6f);
            Assert.Equal((true, false), (first.Playing, second.Playing));
            Host.RunSeconds(0.2f);
            Assert.Equal((false, true, false), (first.Playing, second.Playing, second.ReadyToPlay));
            Assert.Equal("Chapter 2 unlocked! New lands to dig through await.", second.WaveTextOutline.text);
            // 0.7 s later the first shield's bars end at x -640, opposite to where they started.
            Host.RunSeconds(0.7f);
            Assert.Equal(new Vector3(-640f, 0f, 0.001f), first.BarsTransform.localPosition);
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void AnActionCaptionRunsOnceRestartsOnPlayAndHoldsWhilePaused()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            ActionTextScript caption = null, plain = null;
            GameObjects.Load(() =>
            {
                caption = Caption(true);
                plain = Caption(false);
            });
            Host.RunFrame();

            // Play starts the label at x -640 and the bars at x 640, and writes the text to the
            // shadow label as well.
            caption.Play("Boss!", false);
            Assert.Equal("Boss!", caption.WaveTextShadow.text);
            Assert.Equal(new Vector3(-640f, 0f, 0f), caption.ActionLabel.transform.localPosition);
            Assert.Equal(new Vector3(640f, 0f, 0f), caption.ActionBars.transform.localPosition);
            // After 1 s the label is near the centre, and the 2 s pause does not move it.
            Host.RunSeconds(1f);
            Assert.InRange(caption.ActionLabel.transform.localPosition.x, -30f, 30f);
            state.Paused = true;
            float held = caption.ActionLabel.transform.localPosition.x;
            Host.RunSeconds(2f);
            Assert.Equal(held, caption.ActionLabel.transform.localPosition.x);
            state.Paused = false;
            // 1.5 s after resuming, the label has reached 600 to 640, and a further second leaves
            // it there, so the caption runs once and stops.
            Host.RunSeconds(1.5f);
            float end = caption.ActionLabel.transform.localPosition.x;
            Assert.InRange(end, 600f, 640f);
            Host.RunSeconds(1f);
            Assert.Equal(end, caption.ActionLabel.transform.localPosition.x);

            // Playing again restarts from x -640. With true, the unlock key becomes its message,
            // and the caption without a shadow label shows the same main text.
            caption.Play("Unlock/Survival", true);
            Assert.Equal(-640f, caption.ActionLabel.transform.localPosition.x);
            Assert.Equal("Survival mode unlocked! Hold out against endless waves of enemies.", caption.WaveTextShadow.text);
            plain.Play("Unlock/Survival", true);
            Assert.Equal(caption.WaveText.text, plain.WaveText.text);
            Assert.Empty(Fresh.Errors);
        }
    }
}
