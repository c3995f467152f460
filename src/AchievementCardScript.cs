/*
 * Fills one list card for a single achievement and keeps it in step with the player's unlocks.
 * SetupAchievement must run first: it picks the definition by index, points the title and
 * description at localisation terms and draws the icon. RefreshAchievement can then be called
 * again whenever unlock data changes. HideIfOffScreen toggles the card from its own y and its
 * parent's y, and SetAsLastItem places a border under it.
 */
using UnityEngine;
using Dig.Common;

namespace Dig
{
    public class AchievementCardScript : MonoBehaviour
    {
        public GameObject Prefab_BottomBorder;
        public I2.Loc.Localize CardTitle;
        public tk2dSprite CardIcon;
        public tk2dSprite IconBorder;
        public I2.Loc.Localize AchievementDescription;
        private GameObject bottomBorder;
        private AchievementDefinition achievementDefinition;
        /// <summary>
        /// Card height in local units, used both by the off-screen test and to place the bottom
        /// border.
        /// </summary>
        public float Height = 110f;
        /// <summary>
        /// Stays -1 until SetupAchievement stores the list index.
        /// </summary>
        public int Index = -1;

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        // Methods
        public void SetupAchievement(int index)
        {
            Index = index;
            achievementDefinition = Utils.AchievementList[index];
            // For key "K" the terms become "Achievement/K_Name" and "Achievement/K_Desc".
            CardTitle.SetTerm("Achievement/" + achievementDefinition.Key + "_Name");
            AchievementDescription.SetTerm("Achievement/" + achievementDefinition.Key + "_Desc");
            RefreshAchievement();
        }

        public void RefreshAchievement()
        {
            // Before SetupAchievement the definition is null, so this does nothing.
            if (achievementDefinition != null)
            {
                // A key missing from AchievementUnlocks counts as locked, and ContainsKey runs
                // first so the indexer is never read for a missing key.
                bool unlocked = Utils.playerData.AchievementUnlocks.ContainsKey(achievementDefinition.Key) && Utils.playerData.AchievementUnlocks[achievementDefinition.Key];
                CardIcon.SetSprite("Achievements_" + achievementDefinition.Key + (unlocked ? string.Empty : "_Grey"));
                IconBorder.color = unlocked ? new Color(0.95f, 0.80f, 0.45f) : new Color(0.71f, 0.67f, 0.63f);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void HideIfOffScreen()
        {
            // The card spans from parent y plus local y down by Height, and it is hidden only when
            // that whole span lies below -500 or above 500. Example: parent 600, local 0 and
            // Height 110 give a bottom edge of 490, so the card stays shown.
            if (transform.parent.localPosition.y + transform.localPosition.y < -500f || transform.parent.localPosition.y + (transform.localPosition.y - Height) > 500f)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void SetAsLastItem(bool lastItem)
        {
            // The border is instantiated on the first call and reused after that.
            if (bottomBorder == null)
            {
                bottomBorder = Instantiate(Prefab_BottomBorder);
                bottomBorder.gameObject.transform.parent = transform;
                bottomBorder.gameObject.transform.localPosition = Vector3.zero;
            }

            bottomBorder.transform.localPosition = new Vector3(0, -Height, -0.0001f);
        }
    }
}
