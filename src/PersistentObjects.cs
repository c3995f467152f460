using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// Sits on the root of the persistent objects and hands them to Utils. The root is kept across
    /// scenes. A second copy, built when its scene loads again, deactivates itself before the
    /// objects under it wake (this script runs first), then removes itself. The first copy starts
    /// the analytics session and logs the launch, which on a first launch takes the device's
    /// language.
    /// </summary>
    public class PersistentObjects : MonoBehaviour
    {
        public LoadingScreen LoadingScreen;
        public HelpMenu HelpScreen;
        public AchievementsScreen AchievementsScreen;
        public ShopScreen ShopScreen;
        public GameAudioManager GameAudioManager;
        public SocialUtils SocialUtils;
        public AdDefault AdDefault;
        public IAPManager IAPManager;
        public AdManager AdManager;

        private void Awake()
        {
            if (Utils.persistentObjectsParent != null && Utils.persistentObjectsParent != gameObject)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
                return;
            }

            Utils.persistentObjectsParent = gameObject;
            Utils.loadingScreen = LoadingScreen;
            Utils.helpScreen = HelpScreen;
            Utils.achievementsScreen = AchievementsScreen;
            Utils.shopScreen = ShopScreen;
            Utils.gameAudioManager = GameAudioManager;
            Utils.socialUtils = SocialUtils;
            Utils.adDefault = AdDefault;
            Utils.iapManager = IAPManager;
            Utils.adManager = AdManager;

            DontDestroyOnLoad(gameObject);

            Utils.StartFlurrySession();
            Utils.LogGameLoad();
        }
    }
}
