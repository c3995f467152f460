/*
 * Runs a settings popup whose buttons all report to one handler that dispatches on the pressed
 * object's name. Awake subscribes that handler, and Start places the screen, highlights the
 * current language and hides both popups. Toggles flip flags on Utils.playerData, redraw their
 * icon or checkmark at once and log an event. Show redraws every toggle from playerData and
 * records the current language. Hide compares the language against that record, logs a change only
 * on an animated close, and always schedules a save. The reset confirmation is a second popup
 * (resetScreen) opened from this screen, and HandleBackButton closes it before the main popup.
 */
using UnityEngine;

using Dig.Common; 

namespace Dig 
{
    public class SettingsScreen : MonoBehaviour 
    {

    	/// <summary>
    	/// Used as the local z position in Start, where x and y are forced to zero.
    	/// </summary>
    	public float zIndex;
        
        public PopupDialog popupScript;
        public PopupDialog resetScreen; 

        public GameObject VideoAdToggleButton; 
        public GameObject EffectsToggleButton; 

        public tk2dSprite SoundSprite; 
        public tk2dSprite MusicSprite; 
        public tk2dSprite VibrateSprite; 
        public GameObject CheckedSprite_VideoAds; 
        public GameObject CheckedSprite_Effects; 

        /// <summary>
        /// UntoggleLanguageButtons greys every non-null entry and skips null slots. A language
        /// button left out of this array keeps its blue highlight when another language is picked.
        /// </summary>
        public tk2dSlicedSprite[] LanguageButtons = new tk2dSlicedSprite[12]; 
        /// <summary>
        /// Filled by Show and read by Hide, so a language change made while the screen is open can
        /// be detected on close.
        /// </summary>
        private string languageOnOpen = string.Empty; 


		/// <summary>
		/// FindGameObjectsWithTag returns only active objects, so a button that is inactive at
		/// Awake is never hooked. This includes the reset-screen buttons, which Start hides only
		/// afterwards. Every tagged object needs a tk2dButton, because GetComponent returns null
		/// otherwise and the subscription throws.
		/// </summary>
		void Awake() 
		{

            // Hook up button callbacks 
			GameObject[] SettingsButtons = GameObject.FindGameObjectsWithTag("SettingsButton"); 
			foreach(GameObject button in SettingsButtons)
			{
				button.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
			}
		}


        // Use this for initialization
        void Start() 
        {

        	gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, zIndex);  
            
            // GameObject.Find also sees only active objects, so the highlight is set before the
            // popups are hidden below.
            SetInitialLanguageHighlight(); 
            
            resetScreen.Hide(false); 
            // Hide(false) skips the language logging but still starts the delayed save coroutine.
            Hide(false); 
        }
        
        
        // Update is called once per frame
        void Update() 
        {

        }
            

        /// <summary>
        /// The toggles are redrawn on every open, so changes made to playerData elsewhere are
        /// shown. The reset subscreen is closed so the main panel is never reopened with it on top.
        /// </summary>
        public void Show(bool animate) 
        {

        	SetupToggleButtons(); 
            resetScreen.Hide(false); 

            popupScript.Show(animate);

            // Recorded after the popup is shown. Hide compares against this value.
            languageOnOpen = I2.Loc.LocalizationManager.CurrentLanguage; 
        }


        /// <summary>
        /// Only an animated Hide counts as a user closing the screen. Both the close button and
        /// HandleBackButton pass true. The Hide(false) calls from Start pass false, which skips the
        /// language logging.
        /// </summary>
        public void Hide(bool animate) 
        {

                        	
            popupScript.Hide(animate);

            if(animate)
            {
                if(languageOnOpen != I2.Loc.LocalizationManager.CurrentLanguage)
                {
                    // Language just changed, log it (we don't do this prematurely because if the user's pressing the options quickly to get out themselves we don't to wank up language stat)

                    Utils.LogEvent("Language - Changed", "Selected Language", I2.Loc.LocalizationManager.CurrentLanguage, true, true); 

                    // If this is the first time the change is made, clear out the default language 
                    if(Utils.playerData.DefaultLanguage != null && Utils.playerData.DefaultLanguage != string.Empty)
                    {
                        // The default-language event fires once. After the value is cleared, the
                        // non-empty check stops it from logging on later changes.
                        Utils.LogEvent("Language - Default Changed", "Original Language", Utils.playerData.DefaultLanguage, true, true);     
                        Utils.playerData.DefaultLanguage = string.Empty; 
                    } 

                }


            }

            // The save is scheduled on every Hide, animated or not, including the one made from
            // Start.
            StartCoroutine(Utils.Save(0.3f)); 
               
        }


		/// <summary>
		/// Each name is tested by its own if, not an else chain. A button whose name matches none
		/// of them does nothing.
		/// </summary>
		void HandleButtonPressedEvent(tk2dButton source) 
		{	

            // START BUTTONS 
			if(source.name == "Settings_Close") { 
                Hide(true); 
			} 

            // Each toggle below changes its setting first and then plays the small button click.
            if(source.name == "Settings_ToggleSound")
            {
                ToggleSound(); 
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall); 
            }  

            if(source.name == "Settings_ToggleMusic")
            {
                ToggleMusic(); 
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall); 
            }  

            if(source.name == "Settings_ToggleVibrate")
            {
                ToggleVibrate(); 
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall); 
            }  

            if(source.name == "Settings_ToggleVideoAds")
            {
                ToggleVideoAds(); 
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall); 
            }  

            if(source.name == "Settings_ToggleEffects")
            {
                ToggleEffects(); 
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall); 
            }  

            // This only opens the confirmation popup. Nothing is reset until Settings_Reset_OK is
            // pressed.
            if(source.name == "Settings_ResetProgress")
            {
                resetScreen.Show(true); 
            }  

            // The event is logged before ResetProgress, because ResetProgress changes the scene.
            if(source.name == "Settings_Reset_OK")
            {
                Utils.LogEvent("Settings", "Reset Game", "Yes", false, true); 
                ResetProgress(); 
            } 

            // Both the cancel and close buttons of the confirmation count as a "No" and close only
            // the subscreen, leaving settings open.
            if(source.name == "Settings_Reset_Cancel" || source.name == "Settings_Reset_Close")
            {
                Utils.LogEvent("Settings", "Reset Game", "No", false, true); 
                resetScreen.Hide(true); 
            } 

            // The pressed button is passed along so SetLanguage can highlight it after greying the
            // others.
            if(source.name == "Settings_Language_English")
            {
	            SetLanguage(source, Utils.LANG_ENGLISH); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_French")
            {
	            SetLanguage(source, Utils.LANG_FRENCH); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_German")
            {
	            SetLanguage(source, Utils.LANG_GERMAN); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_Spanish")
            {
	            SetLanguage(source, Utils.LANG_SPANISH); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_Portuguese")
            {
	            SetLanguage(source, Utils.LANG_PORTUGUESE); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_Russian")
            {
	            SetLanguage(source, Utils.LANG_RUSSIAN); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_Turkish")
            {
	            SetLanguage(source, Utils.LANG_TURKISH); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_ChineseSimplified")
            {
	            SetLanguage(source, Utils.LANG_CHINESE_SIMPLIFIED); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_ChineseTraditional")
            {
	            SetLanguage(source, Utils.LANG_CHINESE_TRADITIONAL); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            if(source.name == "Settings_Language_Italian")
            {
	            SetLanguage(source, Utils.LANG_ITALIAN); 
	            Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);             
            } 

            // Restoring purchases plays no click, unlike the other buttons.
            if(source.name == "Settings_RestorePurchases")
            {
                Utils.iapManager.RestorePurchases(); 
            }




		}
             

        /// <summary>
        /// Reads playerData and sets each sound, music and vibrate icon to its On or Off sprite,
        /// and each checkmark active to match its flag.
        /// </summary>
        private void SetupToggleButtons()
        {

            SoundSprite.SetSprite(Utils.playerData.PlaySounds ? "Menu_Icon_Sound_On" : "Menu_Icon_Sound_Off"); 
            MusicSprite.SetSprite(Utils.playerData.PlayMusic ? "Menu_Icon_Music_On" : "Menu_Icon_Music_Off"); 
            VibrateSprite.SetSprite(Utils.playerData.PlayVibrations ? "Menu_Icon_Vibrate_On" : "Menu_Icon_Vibrate_Off"); 

            CheckedSprite_VideoAds.SetActive(Utils.playerData.OfferVideoAds); 
            CheckedSprite_Effects.SetActive(Utils.playerData.HighQualityEffects); 

            VideoAdToggleButton.SetActive(false); 
            EffectsToggleButton.SetActive(false); 
        } 


        /// <summary>
        /// The music is paused or unpaused rather than restarted, so the track continues from where
        /// it stopped.
        /// </summary>
        private void ToggleMusic()
        {
            Utils.playerData.PlayMusic = !Utils.playerData.PlayMusic; 
            MusicSprite.SetSprite(Utils.playerData.PlayMusic ? "Menu_Icon_Music_On" : "Menu_Icon_Music_Off"); 

            Utils.LogEvent("Settings", "Play Music", "Menu Settings: " + Utils.playerData.PlayMusic.ToString(), false, true); 

            if(Utils.playerData.PlayMusic)
            {
            	Utils.gameAudioManager.UnpauseMusic(); 
            }
            else 
            {
            	Utils.gameAudioManager.PauseMusic(); 
            }
        }

        /// <summary>
        /// Only the flag and icon change here. The audio manager is not called.
        /// </summary>
        private void ToggleSound()
        {
            Utils.playerData.PlaySounds = !Utils.playerData.PlaySounds; 
            SoundSprite.SetSprite(Utils.playerData.PlaySounds ? "Menu_Icon_Sound_On" : "Menu_Icon_Sound_Off"); 

            Utils.LogEvent("Settings", "Play Sounds", "Menu Settings: " + Utils.playerData.PlaySounds.ToString(), false, true); 
 
        }

        private void ToggleVibrate()
        {
            Utils.playerData.PlayVibrations = !Utils.playerData.PlayVibrations; 
            VibrateSprite.SetSprite(Utils.playerData.PlayVibrations ? "Menu_Icon_Vibrate_On" : "Menu_Icon_Vibrate_Off"); 

            Utils.LogEvent("Settings", "Play Vibrations", "Menu Settings: " + Utils.playerData.PlayVibrations.ToString(), false, true); 

        }

        /// <summary>
        /// The checkmark object's active state mirrors the flag, the same rule SetupToggleButtons
        /// applies on Show.
        /// </summary>
        private void ToggleVideoAds()
        {
            Utils.playerData.OfferVideoAds = !Utils.playerData.OfferVideoAds; 
            CheckedSprite_VideoAds.SetActive(Utils.playerData.OfferVideoAds); 

            Utils.LogEvent("Settings", "Offer Video Ads", "Menu Settings: " + Utils.playerData.OfferVideoAds.ToString(), false, true); 

        }

        private void ToggleEffects()
        {
            Utils.playerData.HighQualityEffects = !Utils.playerData.HighQualityEffects; 
            CheckedSprite_Effects.SetActive(Utils.playerData.HighQualityEffects); 

            Utils.LogEvent("Settings", "High Quality Effects", "Menu Settings: " + Utils.playerData.HighQualityEffects.ToString(), false, true); 
        }

        /// <summary>
        /// Clears the in-memory level state and replaces playerSave with a new PlayerSave.
        /// Utils.playerData, which holds these settings and language data, is not touched. The
        /// fresh save is written before the splash scene is loaded.
        /// </summary>
        private void ResetProgress()
        {
        	Utils.gameState = null; 
            Utils.ActiveLevelNumber = null;
            Utils.currentLevelOriginalData = null;

            Utils.playerSave = new PlayerSave(); 

            Utils.Save(); 

            Utils.ChangeScene(Utils.Scenes.Splash, false); 
        }

        /// <summary>
        /// Order matters: every language button is greyed first and then the pressed one is set
        /// blue, so exactly one is highlighted if all are listed in LanguageButtons.
        /// Resources.UnloadUnusedAssets frees assets no longer referenced after the language
        /// switch.
        /// </summary>
        private void SetLanguage(tk2dButton button, string language)
        {
            UntoggleLanguageButtons(); 

        	button.GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
        	I2.Loc.LocalizationManager.CurrentLanguage = language; 
        	Resources.UnloadUnusedAssets(); 
        }

        private void UntoggleLanguageButtons()
        {
        	for(int i = 0; i < LanguageButtons.Length; i++)
        	{
        		if(LanguageButtons[i] != null)
        		{
	        		LanguageButtons[i].SetSprite("Menu_Button_Grey"); 
	        	}
	        }
        }

        /// <summary>
        /// Runs only from Start. Afterwards SetLanguage keeps the highlight in step. If the current
        /// language matches none of these constants, no button is highlighted.
        /// </summary>
        private void SetInitialLanguageHighlight()
        {
        	if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_ENGLISH)
        	{
	        	GameObject.Find("Settings_Language_English").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_FRENCH)
        	{
	        	GameObject.Find("Settings_Language_French").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_GERMAN)
        	{
	        	GameObject.Find("Settings_Language_German").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_ITALIAN)
        	{
	        	GameObject.Find("Settings_Language_Italian").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_SPANISH)
        	{
	        	GameObject.Find("Settings_Language_Spanish").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_PORTUGUESE)
	        {
	        	GameObject.Find("Settings_Language_Portuguese").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_CHINESE_SIMPLIFIED)
        	{
	        	GameObject.Find("Settings_Language_ChineseSimplified").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_CHINESE_TRADITIONAL)
        	{
	        	GameObject.Find("Settings_Language_ChineseTraditional").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_TURKISH)
        	{
	        	GameObject.Find("Settings_Language_Turkish").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }
	        else if(I2.Loc.LocalizationManager.CurrentLanguage == Utils.LANG_RUSSIAN)
        	{
	        	GameObject.Find("Settings_Language_Russian").GetComponent<tk2dSlicedSprite>().SetSprite("Menu_Button_Blue"); 
	        }




        }

        /// <summary>
        /// Returns true when the back press was used here, and false to let the caller handle it.
        /// The reset popup is checked first, so back closes the innermost popup. The close goes
        /// through Hide(true), so the language logging and save also happen.
        /// </summary>
        public bool HandleBackButton()
        {
            if(resetScreen.IsActive())
            {
                resetScreen.Hide(true); 
                return true; 
            }
            else if(popupScript.IsActive())
            {
                Hide(true); 
                return true; 
            }

            return false; 
        }
        

    }

}
