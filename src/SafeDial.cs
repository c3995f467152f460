using TMPro;
using UnityEngine;

namespace Dig
{
    /// <summary>
    /// One dial of the shop's safe: a digit from 0 to 9, turned on by one (9 back to 0) by pressing
    /// the button on the same object.
    /// </summary>
    public class SafeDial : MonoBehaviour
    {
        public TextMeshPro NumberLabel;

        private int number = 0;

        private void Awake()
        {
            GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
            ShowNumber();
        }

        public string GetDialNumber()
        {
            return number.ToString();
        }

        public void ResetDial()
        {
            number = 0;
            ShowNumber();
        }

        private void HandleButtonPressedEvent(tk2dButton source)
        {
            number = (number + 1) % 10;
            ShowNumber();
        }

        private void ShowNumber()
        {
            NumberLabel.text = number.ToString();
        }
    }
}
