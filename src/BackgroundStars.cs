/*
 * Fades a set of star sprites between invisible and their original alpha. Each fade takes about
 * 0.57 seconds because the counter rises by 1.75 per second. Start records each sprite's initial
 * alpha. FadeIn and FadeOut act only when visibility actually changes, and they restart the
 * counter. Update then lerps every star's alpha until the counter is clamped at 1.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using Dig.Common;

namespace Dig
{
	public class BackgroundStars : MonoBehaviour
	{
		[SerializeField] tk2dSprite[] Stars;
		float[] originalAlpha;

		bool fadeIn;
		bool fadeOut;
		float counter = 0.0f;
		bool visible = true;

		// Use this for initialization
		void Start ()
		{
			originalAlpha = new float[Stars.Length];
			for (int i = 0; i < Stars.Length; ++i)
			{
				originalAlpha[i] = Stars[i].color.a;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (fadeIn)
			{
				counter += Time.deltaTime * 1.75f;
				if (counter >= 1.0f)
				{
					counter = 1.0f;
					fadeIn = false;
				}

				for (int i = 0; i < Stars.Length; ++i)
				{
					// The colour is rebuilt as white, so any tint other than alpha is overwritten.
					Stars[i].color = new Color(1, 1, 1, Mathf.Lerp(0, originalAlpha[i], counter));
				}
			}
			else if (fadeOut)
			{
				counter += Time.deltaTime * 1.75f;
				if (counter >= 1.0f)
				{
					counter = 1.0f;
					fadeOut = false;
				}

				for (int i = 0; i < Stars.Length; ++i)
				{
					Stars[i].color = new Color(1, 1, 1, Mathf.Lerp(originalAlpha[i], 0, counter));
				}
			}
		}

		public void FadeIn()
		{
			if (!visible)
			{
				fadeIn = true;
				fadeOut = false;
				counter = 0.0f;
				visible = true;
			}
		}

		public void FadeOut()
		{
			if (visible)
			{
				fadeIn = false;
				fadeOut = true;
				counter = 0.0f;
				visible = false;
			}
		}
	}
}
