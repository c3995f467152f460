using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// The upgrade popup of the level select. Its close button (US_Close) is handled by MenuScreen.
    /// </summary>
    public class UpgradeScreen : MonoBehaviour
    {
        public PopupDialog PopupScript;

        public void Show()
        {
            PopupScript.Show(true);
        }

        public void Hide(bool animate)
        {
            PopupScript.Hide(animate);
        }

        /// <summary>True while stars or relics are left to spend.</summary>
        public bool CanAffordUpgrades()
        {
            return Utils.playerSave.AvailableStars > 0 || Utils.playerSave.AvailableRelics > 0;
        }

        /// <summary>True when the press closed the open popup.</summary>
        public bool HandleBackButton()
        {
            if (PopupScript.IsActive())
            {
                Hide(true);
                return true;
            }
            return false;
        }
    }
}
