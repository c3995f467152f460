/*
 * Tests the end-of-game credits sequence by building its objects in code, starting the animation
 * and stepping the host clock. Build makes a level-72 game state and loads a scene whose
 * GameComplete node holds the background, two fading texts, a scroll with two credit labels and a
 * continue button. These are wired into GameCompleteScript by field name, and the script's
 * StartingScroll and Finished events are logged in order. The first test checks the timed fades,
 * the music and the continue flow; the second checks that Back first reveals the button and then
 * skips to the end.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;

namespace Dig.Tests
{
    /// <summary>The credits.</summary>
    public class CreditsTests
    {
        /// <summary>
        /// Keeps the built objects so each test can read colours, positions and active flags after
        /// every step; Raised collects the script's events as strings in the order they fire.
        /// </summary>
        private sealed class Credits
        {
            public GameCompleteScript Script;
            public Camera Camera;
            public tk2dSlicedSprite Background;
            public TextMeshPro Text1, Text2, Credit, Label;
            public GameObject Scroll, Continue;
            public tk2dCameraAnchor Anchor;
            public readonly List<string> Raised = new List<string>();
        }

        private static Credits Build()
        {
            GameObjects.Play(new LevelDefinition(72));
            Credits c = new Credits();
            GameObjects.Load(() =>
            {
                c.Camera = Add<Camera>(Node("GameCamera"));
                GameObject root = Node("GameComplete");
                c.Background = Sliced("GC_BackgroundSprite", root);
                tk2dButton background = Button("GC_Background", root, "GameCompleteButton");
                tk2dButton next = SlicedButton("GC_Continue", root, "GameCompleteButton");
                c.Continue = next.gameObject;
                c.Anchor = Add<tk2dCameraAnchor>(Node("GC_ContinueAnchor", root));
                c.Scroll = Node("GC_TextScroll", root);
                c.Text1 = Text("GC_FadeText1", root);
                c.Text2 = Text("GC_FadeText2", root);
                c.Credit = Text("GC_Credit1", c.Scroll);
                I2.Loc.Localize label = Label("GC_ContinueLabel", c.Continue);
                c.Label = label.GetComponent<TextMeshPro>();
                // Each Wire call names a script field and the object it receives; the two credit
                // labels go in together as one array.
                c.Script = Add<GameCompleteScript>(root)
                    .Wire("Background", c.Background).Wire("BackgroundButton", background)
                    .Wire("ContinueButton", next).Wire("ContinueButtonLabel", label)
                    .Wire("ContinueButtonAnchor", c.Anchor).Wire("TextScrollParent", c.Scroll)
                    .Wire("FadeText1Label", c.Text1).Wire("FadeText2Label", c.Text2)
                    .Wire("CreditsLabels", new[] { c.Credit, Text("GC_Credit2", c.Scroll) });
            });
            // The handlers are attached after Load, because c.Script is only assigned inside the
            // build callback, and before the first frame runs. Each entry records the event's
            // argument: the skipped flag, or whether the object was still active when Finished
            // fired.
            c.Script.StartingScroll += skipped => c.Raised.Add("scroll " + skipped);
            c.Script.Finished += () => c.Raised.Add("finished " + c.Script.gameObject.activeSelf);
            Host.RunFrame();
            return c;
        }

        [Fact]
        public void TheCreditsFadeInScrollWithTheirMusicAndEndOnContinue()
        {
            Fresh.App();
            Fresh.Boot();
            Credits c = Build();
            AudioSource music = Utils.gameAudioManager.MusicSource;
            // Before StartAnimation the continue button is hidden, its label reads Skip and the
            // background is fully transparent.
            Assert.Equal((false, "Skip", 0f), (c.Continue.activeSelf, c.Label.text, c.Background.color.a));

            c.Script.StartAnimation(60f, c.Camera);
            Assert.Same(c.Camera, c.Anchor.AnchorCamera);
            // With ads on, the continue anchor is lifted by the banner height; the second test
            // turns ads off and expects no offset.
            Assert.Equal(new Vector2(0f, AdManager.BannerAdHeight), c.Anchor.AnchorOffsetPixels);
            // Timeline for a 60-second run. At 2 s the background is partly faded in, text 1 has
            // not started and the music is lowered. At 5 s the background is full and text 1 is
            // about half. At 12 s text 2 is full and the scroll has not moved.
            Host.RunSeconds(2f);
            Assert.InRange(c.Background.color.a, 0.5f, 0.7f);
            Assert.Equal(0f, c.Text1.color.a);
            Assert.True(music.volume < 0.5f);
            Host.RunSeconds(3f);
            Assert.Equal(1f, c.Background.color.a);
            Assert.InRange(c.Text1.color.a, 0.4f, 0.6f);
            Host.RunSeconds(7f);
            Assert.Equal((1f, 0f, 0f), (c.Text2.color.a, c.Credit.color.a, c.Scroll.transform.localPosition.y));
            Assert.Empty(c.Raised);

            // By 16 s the scroll has started without being skipped: the Credits clip is playing,
            // the first credit is fading in and the scroll has moved up.
            Host.RunSeconds(4f);
            Assert.Equal(new[] { "scroll False" }, c.Raised);
            Assert.Equal(("Credits", true), (music.clip.name, music.isPlaying));
            Assert.InRange(c.Credit.color.a, 0.2f, 0.8f);
            Assert.True(c.Scroll.transform.localPosition.y > 0f);

            // At 66 s the background is back at half alpha. Tapping it shows the button with Skip,
            // which turns to Continue 3 s later; 4 s after that the scroll is hidden, the
            // background is clear and the music has stopped.
            Host.RunSeconds(50f);
            Assert.Equal(0.5f, c.Background.color.a, 4);
            Assert.True(Host.Press("GC_Background"));
            Assert.Equal((true, "Skip"), (c.Continue.activeSelf, c.Label.text));
            Host.RunSeconds(3f);
            Assert.Equal("Continue", c.Label.text);
            Host.RunSeconds(4f);
            Assert.Equal((false, 0f, false), (c.Scroll.activeSelf, c.Background.color.a, music.isPlaying));

            // Pressing Continue raises Finished while the object is still active, and the object
            // is deactivated afterwards.
            Assert.True(Host.Press("GC_Continue"));
            Assert.Equal(new[] { "scroll False", "finished True" }, c.Raised);
            Assert.False(c.Script.gameObject.activeSelf);
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void BackRevealsSkipThenSkipsAndTheScrollIsStillRaised()
        {
            Fresh.App();
            Fresh.Boot();
            Credits c = Build();
            // ShowAds is cleared after Build but before StartAnimation, and the zero offset shows
            // the anchor offset is taken at StartAnimation.
            Utils.ShowAds = false;
            c.Script.StartAnimation(60f, c.Camera);
            Assert.Equal(Vector2.zero, c.Anchor.AnchorOffsetPixels);
            Host.RunSeconds(1f);

            // The first Back during the fade-in is handled by only showing the continue button.
            // The second Back skips: StartingScroll fires with true, then Finished, and the object
            // is deactivated, after which Back is no longer handled.
            Assert.True(c.Script.HandleBackButton());
            Assert.Equal((true, true), (c.Continue.activeSelf, c.Script.gameObject.activeSelf));
            Assert.True(c.Script.HandleBackButton());
            Assert.Equal(new[] { "scroll True", "finished True" }, c.Raised);
            Assert.False(c.Script.gameObject.activeSelf);
            Assert.False(c.Script.HandleBackButton());
            Assert.Empty(Fresh.Errors);
        }
    }
}
