using UnityEngine;

namespace Dig
{
    /// <summary>
    /// Bounces its object up from where it rests, Height units at most, Speed bounces a second.
    /// </summary>
    public class BounceScript : MonoBehaviour
    {
        public float Height = 6f;
        public float Speed = 1.5f;

        private Vector3 restPosition;
        private float bounceCounter = 0f;

        private void Awake()
        {
            restPosition = transform.localPosition;
        }

        private void Update()
        {
            bounceCounter += Time.deltaTime;
            float lift = Mathf.Abs(Mathf.Sin(bounceCounter * Speed * Mathf.PI)) * Height;
            transform.localPosition = restPosition + new Vector3(0f, lift, 0f);
        }

        /// <summary>Back at rest; the bounce starts again from there.</summary>
        public void ResetPosition()
        {
            bounceCounter = 0f;
            transform.localPosition = restPosition;
        }
    }
}
