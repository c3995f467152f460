/*
 * Animates the blur size of a BlurOptimized effect between a base of 3 and the configured
 * BlurSize. ShowBlur and HideBlur either set the size at once or start a transition that Update
 * advances with frame time. SetEnabled switches the effect on or off and moves the parent object
 * down one unit while enabled. The offset is measured from the parent's y recorded in Awake.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Dig
{
	public class BlurController : MonoBehaviour
	{
		public BlurOptimized Blur;
		public float BlurSize;

		public GameObject ParentGameObject;
		private float ParentGameObjectY;

		bool animating = false;

		float effectCounter;
		float startSize;
		float endSize;

		void Awake ()
		{
			ParentGameObjectY = ParentGameObject.transform.position.y;
		}

		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (animating)
			{
				effectCounter += Time.deltaTime;
				// The counter adds real seconds and animation stops once it reaches 1, so a
				// transition lasts about one second.
				Blur.blurSize = Mathfx.Lerp (startSize, endSize, effectCounter);
				
				if (effectCounter >= 1.0f)
				{
					animating = false;
				}
			}
		}

		public void ShowBlur(bool animate)
		{
			if (animate)
			{
				startSize = 3;
				endSize = BlurSize;
				effectCounter = 0;
				animating = true;
			}
			else
			{
				animating = false;
				Blur.blurSize = BlurSize;
			}
		}
		
		public void HideBlur(bool animate)
		{
			if (animate)
			{
				startSize = BlurSize;
				endSize = 3;
				effectCounter = 0;
				animating = true;
			}
			else
			{
				animating = false;
				
				Blur.blurSize = 3;
			}
		}

		void SetEnabled (bool enable)
		{
			ParentGameObject.transform.position = new Vector3 (
				ParentGameObject.transform.position.x, 
				ParentGameObjectY + (enable ? -1 : 0), 
				ParentGameObject.transform.position.z);
			Blur.enabled = enable;
		}
	}
}
