/*
 * Manages a fallback banner ad made of two clickable images that alternate while showing. Show
 * turns on the first banner only when it is not already showing and Utils.ShowAds is set. Hide
 * turns both banners off and can show a blank placeholder instead. While showing, RotateAd adds up
 * frame time, and every 30 seconds it swaps the banners and asks Utils.adManager to refresh.
 * Update and LateUpdate record the pointer's height at press, so a tap opens a link only when the
 * pointer moved vertically less than 15 pixels.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using Dig.Common;


public class AdDefault : MonoBehaviour
{
	[SerializeField] private tk2dCameraAnchor Anchor;
	[SerializeField] private GameObject Banner_Blank;
	[SerializeField] private tk2dButton Banner_01;
	[SerializeField] private tk2dButton Banner_02;
	private bool showing;
	
	private float cycleCounter;

	private string linkURL01 = "https://www.facebook.com/ExampleStudio";
	private string linkURL02 = "https://www.facebook.com/ExampleStudio";

	private float adCycleTime = 30f;

	/// <summary>
	/// The value -99999 means no press is recorded. Update stores the y of the first press, and
	/// LateUpdate clears it on release.
	/// </summary>
	private float mouseButtonDownY = -99999f;

	void Awake()
	{
		Banner_01.ButtonPressedEvent += Banner_01_ButtonPressedEvent;
		Banner_02.ButtonPressedEvent += Banner_02_ButtonPressedEvent;

		if(!showing)
		{
			Banner_Blank.gameObject.SetActive(false);
			Banner_01.gameObject.SetActive(false);
			Banner_02.gameObject.SetActive(false);
		}

		Debug.Log("Default Ad Awake. Showing = " + showing.ToString());
	}

	void Banner_01_ButtonPressedEvent (tk2dButton source)
	{
		// Together the two checks require the difference of absolute y values to be strictly
		// between -15 and 15. A press at 300 with a release at 310 opens the link; 300 to 320 does
		// not.
		if(Mathf.Abs (mouseButtonDownY) - Mathf.Abs (Input.mousePosition.y) < 15)
		{
			if(Mathf.Abs (mouseButtonDownY) - Mathf.Abs (Input.mousePosition.y) > -15)
			{
				Utils.OpenURL("DefaultBannerAd", linkURL01);
			}
		}
	}
	
	void Banner_02_ButtonPressedEvent (tk2dButton source)
	{
		if(Mathf.Abs (mouseButtonDownY) - Mathf.Abs (Input.mousePosition.y) < 15)
		{
			if(Mathf.Abs (mouseButtonDownY) - Mathf.Abs (Input.mousePosition.y) > -15)
			{
				Utils.OpenURL("DefaultBannerAd", linkURL02);
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0) && mouseButtonDownY == -99999f)
		{
			mouseButtonDownY = Input.mousePosition.y;
		}

		RotateAd();
	}

	void LateUpdate()
	{
		if(Input.GetMouseButtonUp(0))
		{
			mouseButtonDownY = -99999f;
		}
	}

	private void RotateAd()
	{
		if(showing)
		{
			cycleCounter += Time.deltaTime;

			if(cycleCounter >= adCycleTime)
			{
				// Subtracting instead of zeroing keeps the overshoot, so a total of 30.02 carries
				// 0.02 into the next cycle.
				cycleCounter -= adCycleTime;
				SwitchAdSprite();

				Utils.adManager.RefreshAd();
			}
		}
	}

	/// <summary>
	/// If neither banner is active, for example after Hide, nothing changes.
	/// </summary>
	private void SwitchAdSprite()
	{
		if(Banner_01.gameObject.activeSelf)
		{
			Banner_01.gameObject.SetActive(false);
			Banner_02.gameObject.SetActive(true);
		}
		else if(Banner_02.gameObject.activeSelf)
		{
			Banner_01.gameObject.SetActive(true);
			Banner_02.gameObject.SetActive(false);
		}
	}

	public void Show()
	{
		Debug.Log("Showing Default Ad");

		if(!showing && Utils.ShowAds)
		{
			showing = true;

			Banner_Blank.gameObject.SetActive(false);
			Banner_01.gameObject.SetActive(true);
			Banner_02.gameObject.SetActive(false);
		}
	}

	public void Hide(bool showBlank)
	{
		showing = false;

		Banner_Blank.gameObject.SetActive(showBlank);
		Banner_01.gameObject.SetActive(false);
		Banner_02.gameObject.SetActive(false);
	}

	public void SetCamera(Camera camera)
	{
		Anchor.AnchorCamera = camera;
		Banner_01.viewCamera = camera;
		Banner_02.viewCamera = camera;
	}
}
