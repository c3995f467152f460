using UnityEngine;

namespace Dig
{
    /// <summary>
    /// The help popup, kept with the persistent objects. It starts hidden.
    /// </summary>
    public class HelpMenu : MonoBehaviour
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
