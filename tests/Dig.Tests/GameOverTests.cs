/*
 * Tests how game-over tips are chosen and the game-over diamond animation. GameOver boots, starts
 * level 1 and builds a GameOverTip with its labels, button, diamond display and particle effect
 * assigned directly. Tips calls ShowTip repeatedly and returns only the entries it added to
 * Utils.LastGameOverTipsShown, so each test sees the sequence of tips chosen. SeenEveryStarTip
 * marks the star and diamond tips as seen, so selection moves past them. The last test builds
 * GameOverDiamonds on its own and steps time through its grow and fade.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;
using static Dig.Tests.GameObjects;
using Tip = Dig.GameOverTip.GameOverTipType;

namespace Dig.Tests
{
    /// <summary>The game over tip and diamonds.</summary>
    public class GameOverTests
    {
        private static GameOverTip GameOver()
        {
            Fresh.Boot();
            GameObjects.Play(new LevelDefinition(1));
            GameOverTip tip = null;
            GameObjects.Load(() =>
            {
                GameObject node = Node("GameOverTip", Node("GameOver"));
                tip = Add<GameOverTip>(node);
                tip.TipBody = Label("TipBody", node);
                tip.TipAdBody = Label("TipAdBody", node);
                tip.TipButton = Button("TipButton", node, "GameOverButton").gameObject;
                tip.TipButtonLabel = Label("TipButtonLabel", tip.TipButton);
                tip.VideoDiamondsParent = Node("VideoDiamonds", node);
                tip.VideoDiamondsLabel = Text("VideoDiamondsLabel", tip.VideoDiamondsParent);
                tip.VideoDiamondsLabelOutline = Text("VideoDiamondsLabelOutline", tip.VideoDiamondsParent);
                tip.Diamonds_PE = Effect("Diamonds_PE", tip.VideoDiamondsParent);
            });
            Host.RunFrame();
            return tip;
        }

        private static List<Tip> Tips(GameOverTip tip, int count, int stars, bool allowSurvival)
        {
            // Noting where the shared list ends before the calls lets Tips return just this batch;
            // GetRange throws if fewer than count entries were added.
            int first = Utils.LastGameOverTipsShown.Count;
            for (int i = 0; i < count; i++)
                tip.ShowTip(stars, allowSurvival);
            return Utils.LastGameOverTipsShown.GetRange(first, count);
        }

        private static void SeenEveryStarTip(bool jeweller)
        {
            PlayerSave save = Utils.playerSave;
            save.SeenDiamond = save.SeenStar1Tip = save.SeenStar2Tip = save.SeenStar3Tip = true;
            Utils.SetHasJeweller(jeweller);
        }

        [Fact]
        public void AFirstLostLevelShowsTheOneStarTipAndKeepsItSeen()
        {
            Fresh.App();
            GameOverTip tip = GameOver();
            Assert.False(tip.VideoDiamondsParent.activeSelf);

            // On a fresh save, 0 stars shows the one-star tip body with no button, places the tip
            // at y -14 and saves SeenStar1Tip.
            tip.ShowTip(0, true);

            Assert.Equal((true, false), (tip.TipBody.gameObject.activeSelf, tip.TipButton.activeSelf));
            Assert.Equal("Finish a level to earn a star and some diamonds.", Shown(tip.TipBody));
            Assert.Equal(-14f, tip.transform.localPosition.y);
            Assert.True(Utils.playerSave.SeenStar1Tip);

            // Afterwards, 1, 2, 3 and 0 stars give Star2, Star3, Star3 and Star1, so the one-star
            // tip repeats even though it was just seen. After these calls the tip sits at y -70.
            Assert.Equal(new[] { Tip.Star2, Tip.Star3, Tip.Star3, Tip.Star1 }, new[] { 1, 2, 3, 0 }.Select(stars => Tips(tip, 1, stars, false)[0]));
            Assert.Equal(-70f, tip.transform.localPosition.y);
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void TheJewellerIsOfferedAtGrowingGapsUntilOwned()
        {
            Fresh.App();
            GameOverTip tip = GameOver();
            SeenEveryStarTip(false);
            // With video ads off and no jeweller, only jeweller and diamond tips remain. At 3
            // stars the expected six tips put one and then two diamond tips between offers, and
            // the next four at 1 star put three before the following offer.
            Utils.playerData.OfferVideoAds = false;

            Tip[] offers = { Tip.Jeweller, Tip.Diamonds, Tip.Jeweller, Tip.Diamonds, Tip.Diamonds, Tip.Jeweller };
            Assert.Equal(offers, Tips(tip, 6, 3, false));
            // The last tip shown was the Jeweller offer, which renames the button Tip_Jeweller,
            // labels it Jeweller and records an analytics event.
            Assert.Equal((true, "Tip_Jeweller", "Jeweller"), (tip.TipButton.activeSelf, tip.TipButton.name, Shown(tip.TipButtonLabel)));
            Assert.Equal("The Jeweller finds bonus diamonds for you in every level.", Shown(tip.TipAdBody));
            Assert.Contains("Game Over Tip - Jeweller Offered {BLANK=0}", Host.Recorded("analytics"));
            Assert.Equal(new[] { Tip.Diamonds, Tip.Diamonds, Tip.Diamonds, Tip.Jeweller }, Tips(tip, 4, 1, false));

            // Owning the jeweller hides the button at once and leaves only diamond tips; the saved
            // JewellerAdWaitTime is expected to be 4.
            Utils.SetHasJeweller(true);
            Assert.False(tip.TipButton.activeSelf);
            Assert.All(Tips(tip, 5, 2, false), shown => Assert.Equal(Tip.Diamonds, shown));
            Assert.Equal(4, Utils.playerSave.JewellerAdWaitTime);
        }

        [Fact]
        public void AReadyVideoIsOfferedAfterItsCooldownButNotAThirdTimeUnwatched()
        {
            Fresh.App();
            GameOverTip tip = GameOver();
            SeenEveryStarTip(true);
            // With the last video finished 44.5 s ago, the video tip is not offered yet: the
            // survival tip appears when survival is unlocked and allowed, and diamonds appear
            // otherwise.
            Utils.TimeLastVideoAdFinished = Time.realtimeSinceStartup - 44.5f;
            Utils.playerSave.Unlocked_Survival = true;
            Assert.Equal(new[] { Tip.Survival, Tip.Diamonds }, new[] { Tips(tip, 1, 3, true)[0], Tips(tip, 1, 3, false)[0] });

            Utils.TimeLastVideoAdFinished = Time.realtimeSinceStartup - 45.5f;
            // At 45.5 s the video tip is offered twice in a row, then survival once, then video
            // again.
            Assert.Equal(new[] { Tip.VideoAd, Tip.VideoAd, Tip.Survival, Tip.VideoAd }, Tips(tip, 4, 3, true));
            tip.ShowTip(3, true);
            Assert.Equal((true, "Tip_VideoAd", "Watch"), (Utils.gameState.OfferingVideoAd, tip.TipButton.name, Shown(tip.TipButtonLabel)));
            Assert.Equal("Watch a short video to earn 50 free diamonds!", Shown(tip.TipAdBody));

            // With WatchedLastVideoAd and VideoAdWatchedFor100 set, the video is offered again
            // with text that names no amount, and showing it clears WatchedLastVideoAd.
            Utils.WatchedLastVideoAd = true;
            Utils.playerData.VideoAdWatchedFor100 = true;
            Assert.Equal(Tip.VideoAd, Tips(tip, 1, 3, true)[0]);
            Assert.Equal("Watch a short video to earn free diamonds!", Shown(tip.TipAdBody));
            Assert.False(Utils.WatchedLastVideoAd);
            // ShowDiamondBonus hides the ad text, shows the +50 label and starts the effect. The
            // parent's scale is part grown at 0.2 s and full by 0.4 s.
            tip.ShowDiamondBonus(50);
            Assert.Equal((false, true, true), (tip.TipAdBody.gameObject.activeSelf, tip.VideoDiamondsParent.activeSelf, tip.Diamonds_PE.isPlaying));
            Assert.Equal("+50 Diamonds", tip.VideoDiamondsLabelOutline.text);
            Host.RunSeconds(0.2f);
            Assert.InRange(tip.VideoDiamondsParent.transform.localScale.x, 0.1f, 0.9f);
            Host.RunSeconds(0.2f);
            Assert.Equal(new Vector3(1f, 1f, 1f), tip.VideoDiamondsParent.transform.localScale);
        }

        [Fact]
        public void TheDiamondsGrowInAfterTheirWaitAndTheCollectedLabelFadesOut()
        {
            Fresh.App();
            Fresh.Boot();
            GameOverDiamonds diamonds = null;
            Transform grow = null;
            TextMeshPro count = null, collected = null, outline = null;
            ParticleSystem effect = null;
            GameObjects.Load(() =>
            {
                GameObject node = Node("GameOverDiamonds");
                grow = Sprite("DiamondIcon", node).transform;
                count = Text("DiamondsLabel", node);
                collected = Text("DiamondsCollectedLabel", node);
                outline = Text("DiamondsCollectedLabelOutline", node);
                outline.color = new Color(0.2f, 0.1f, 0f);
                effect = Effect("DiamondEffect", node);
                diamonds = Add<GameOverDiamonds>(node)
                    .Wire("Grow1", grow).Wire("Grow2", Node("DiamondGlow", node).transform)
                    .Wire("DiamondsLabel", count).Wire("DiamondsLabelOutline", Text("DiamondsLabelOutline", node))
                    .Wire("DiamondsCollectedLabel", collected).Wire("DiamondsCollectedLabelOutline", outline)
                    .Wire("DiamondEffect", effect);
            });
            // A 1-second wait with 35 diamonds: the count text is set at once, but nothing grows
            // or plays before the wait ends.
            diamonds.StartCoroutine(diamonds.PlayDiamondAnimation(1f, 35));
            Assert.Equal("35", count.text);

            Host.RunSeconds(0.9f);
            Assert.Equal((false, Vector3.zero), (effect.isPlaying, grow.localScale));
            // By 1.25 s the effect and the GetDiamonds sound have started and the icon is growing.
            // By 1.75 s the icon is full size and the collected label is opaque.
            Host.RunSeconds(0.35f);
            Assert.True(effect.isPlaying);
            Assert.Equal("GetDiamonds", Utils.gameAudioManager.SoundSource.lastOneShot.name);
            Assert.InRange(grow.localScale.x, 0.1f, 0.9f);
            Host.RunSeconds(0.5f);
            Assert.Equal((new Vector3(1f, 1f, 1f), 1f), (grow.localScale, collected.color.a));

            // About 3 s later the collected label is fading. Its outline keeps its own colour but
            // follows the label's alpha, and half a second after that the label is deactivated.
            Host.RunSeconds(3f);
            Assert.InRange(collected.color.a, 0.05f, 0.95f);
            Assert.Equal(new Color(0.2f, 0.1f, 0f, collected.color.a), outline.color);
            Host.RunSeconds(0.5f);
            Assert.False(collected.gameObject.activeSelf);
            Assert.Empty(Fresh.Errors);
        }
    }
}
