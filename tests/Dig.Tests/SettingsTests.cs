/*
 * Checks the settings popup: the sound, music and vibrate toggles and the language buttons, kept
 * across a restart; resetting progress after a confirmation; and restoring purchases.
 * OpenFromTitle boots, runs six seconds to the title and opens the settings.
 */
using Xunit;
using StandIn;
using Dig.Common;
using I2.Loc;

namespace Dig.Tests
{
    /// <summary>Settings.</summary>
    public class SettingsTests
    {
        private static void OpenFromTitle()
        {
            Fresh.Boot();
            Host.RunSeconds(6f);
            Look.Tap("TS_Settings");
        }

        [Fact]
        public void SoundMusicVibrateAndLanguageAreKeptAcrossARestart()
        {
            Fresh.App();
            OpenFromTitle();
            // The sources are held so they can be checked after toggling.
            UnityEngine.AudioSource music = Utils.gameAudioManager.MusicSource;
            UnityEngine.AudioSource sounds = Utils.gameAudioManager.SoundSource;
            Assert.True(music.isPlaying && !music.isPaused);
            Assert.Equal("Menu_Button_Blue", Look.Sprite("Settings_Language_English"));

            Look.Tap("Settings_ToggleSound");
            Look.Tap("Settings_ToggleMusic");
            Look.Tap("Settings_ToggleVibrate");
            Look.Tap("Settings_Language_French");
            // Sound was turned off first, so the later taps play no one-shot.
            Assert.Null(sounds.lastOneShot);
            Assert.True(music.isPaused);
            Assert.Equal("Menu_Icon_Sound_Off", Look.Sprite("Settings_ToggleSound"));
            Assert.Equal("Menu_Icon_Music_Off", Look.Sprite("Settings_ToggleMusic"));
            Assert.Equal("Menu_Icon_Vibrate_Off", Look.Sprite("Settings_ToggleVibrate"));
            Assert.Equal("Menu_Button_Grey", Look.Sprite("Settings_Language_English"));
            Assert.Equal("Menu_Button_Blue", Look.Sprite("Settings_Language_French"));
            // Language events are sent only when the popup closes: the new language, and once that
            // the default changed from the original.
            Assert.Empty(Host.Recorded("analytics").FindAll(e => e.StartsWith("Language")));
            Look.Tap("Settings_Close");
            Assert.False(Look.Shown("SettingsPopup"));
            Assert.Equal(new[] { "Language - Changed {Selected Language=French (France)}", "Language - Default Changed {Original Language=English (United States)}" },
                Host.Recorded("analytics").FindAll(e => e.StartsWith("Language")));

            Fresh.Restart();
            OpenFromTitle();
            Assert.Equal(Utils.LANG_FRENCH, LocalizationManager.CurrentLanguage);
            Assert.Equal("Menu_Button_Blue", Look.Sprite("Settings_Language_French"));
            Assert.Equal("Menu_Icon_Sound_Off", Look.Sprite("Settings_ToggleSound"));
            Assert.Equal("Menu_Icon_Music_Off", Look.Sprite("Settings_ToggleMusic"));
            Assert.Equal("Menu_Icon_Vibrate_Off", Look.Sprite("Settings_ToggleVibrate"));
            // The restart made a new music source, so it is read again.
            music = Utils.gameAudioManager.MusicSource;
            Assert.False(music.isPlaying);
            Look.Tap("Settings_ToggleMusic");
            Look.Tap("Settings_ToggleSound");
            // Music back on plays the menu clip, and sound back on plays the small button click.
            Assert.True(music.isPlaying && !music.isPaused);
            Assert.Equal("Menu", music.clip.name);
            Assert.Equal("ButtonSmall", Utils.gameAudioManager.SoundSource.lastOneShot.name);

            Look.Tap("Settings_Language_Spanish");
            Look.Tap("Settings_Close");
            // A second change sends only the Changed event; the default change is not sent again.
            Assert.Equal(new[] { "Language - Changed {Selected Language=Spanish}" }, Host.Recorded("analytics").FindAll(e => e.StartsWith("Language")));
            Look.Clean();
        }

        [Fact]
        public void ResetProgressAsksFirstThenStartsAgainKeepingDiamonds()
        {
            Fresh.App();
            Fresh.Saved(() =>
            {
                // Level 20 gets 20 % 3 + 1 = 3 stars.
                Look.Progress(20);
                Utils.playerData.Diamonds = 500;
            });
            // As after coming back from level 1: a reset must not show its old stars again.
            Utils.currentLevelOriginalData = new LevelData(Utils.playerSave.LevelData[1]);
            Fresh.ToLevelSelect();
            Look.Tap("MM_Settings");
            Look.Tap("Settings_ResetProgress");
            Assert.True(Look.Shown("ResetScreen"));
            Look.Tap("Settings_Reset_Cancel");
            Assert.False(Look.Shown("ResetScreen"));
            Assert.True(Look.Shown("SettingsPopup"));
            // Cancel leaves the progress as it was.
            Assert.Equal(3, Look.Stars(20));
            Assert.Contains("Settings {Reset Game=No}", Host.Recorded("flurry"));

            Look.Tap("Settings_ResetProgress");
            // OK reloads the menu scene, logging one game load; after the title, level 1 has no
            // stars, level 2 is locked, and the 500 diamonds are kept.
            Look.Tap("Settings_Reset_OK");
            Assert.Contains("Settings {Reset Game=Yes}", Host.Recorded("flurry"));
            Host.RunSeconds(1.5f);
            Assert.Equal(Example.Scenes.Menu, Host.ActiveScene);
            Assert.Single(Host.Recorded("flurry").FindAll(e => e.StartsWith("Game Load")));
            Host.RunSeconds(6f);
            Look.Tap("TS_StartButton");
            Assert.Equal(1, Look.Page());
            Assert.Equal(0, Look.Stars(1));
            Assert.Equal(-1, Look.Stars(2));
            Assert.Equal("500", Look.Text("DiamondsLabel"));
            Look.Clean();

            // The restart shows that the reset and the kept diamonds were saved.
            Fresh.Restart();
            Assert.Equal(0, Utils.playerSave.TotalStars);
            Assert.False(Utils.playerSave.LevelData[2].Unlocked);
            Assert.Equal(500, (int)Utils.playerData.Diamonds);
        }

        [Fact]
        public void RestorePurchasesReportsBackOnlyOnceTheStoreIsReady()
        {
            Fresh.App();
            OpenFromTitle();
            Look.Tap("Settings_RestorePurchases");
            // With the store ready, restoring reports a result at once.
            Assert.True(Look.Shown("IAPPopup"));
            Assert.Equal(LocalizationManager.GetTermTranslation("Shop/RestoredTitle"), Look.Text("ResultGeneralTitle"));
            Assert.Contains("Restore Purchases {Success=1}", Host.Recorded("flurry"));
            Look.Clean();

            Fresh.App();
            // When the store fails to start, no popup opens and only the failure is logged.
            Store.FailInitialization = true;
            OpenFromTitle();
            Look.Tap("Settings_RestorePurchases");
            Assert.False(Look.Shown("IAPPopup"));
            Assert.Contains("RestorePurchases FAIL. Not initialized.", Host.Recorded("log"));
            Look.Clean();
        }
    }
}
