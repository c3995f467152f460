using UnityEngine;

namespace Dig
{
    /// <summary>
    /// The info popup of the title screen. It starts hidden.
    /// </summary>
    public class InfoScreen : MonoBehaviour
    {
        public PopupDialog PopupScript;

        private void Start()
        {
            PopupScript.Hide(false);
        }

        public void Show(bool animate)
        {
            PopupScript.Show(animate);
        }

        /// <summary>True when the press closed the open popup.</summary>
        public bool HandleBackButton()
        {
            if (PopupScript.IsActive())
            {
                PopupScript.Hide(true);
                return true;
            }
            return false;
        }
    }
}
