using UnityEngine;

namespace Dig
{
    /// <summary>
    /// Scrolls its object up and down by dragging: the object's y follows the pointer's y, kept
    /// between 0 (the top) and the range set by SetMaxRange.
    /// </summary>
    public class MenuScroll : MonoBehaviour
    {
        private float maxRange = 0f;
        private bool dragging = false;
        private float dragStartMouseY;
        private float dragStartY;

        public void SetMaxRange(float range)
        {
            maxRange = range;
        }

        public void Reset()
        {
            dragging = false;
            SetY(0f);
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                dragging = true;
                dragStartMouseY = Input.mousePosition.y;
                dragStartY = transform.localPosition.y;
            }
            if (dragging)
            {
                SetY(Mathf.Clamp(dragStartY + Input.mousePosition.y - dragStartMouseY, 0f, maxRange));
                if (Input.GetMouseButtonUp(0))
                    dragging = false;
            }
        }

        private void SetY(float y)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        }
    }
}
