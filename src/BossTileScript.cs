/*
 * Sets up one boss-area row tile: SetY chooses light or dark art from the row's parity for the
 * roof pieces, the opening sprite and the background rows, and SetDug shows the opening at a given
 * x while hiding that column's roof piece and the fog. Start hides the opening until SetDug(true)
 * runs.
 */
using UnityEngine;

namespace Dig;

public class BossTileScript : MonoBehaviour
{
	public int Y;

	public tk2dSprite DugSprite;

	public GameObject[] Roof;

	public GameObject BackgroundRow0_Dark;

	public GameObject BackgroundRow1_Light;

	public GameObject BackgroundRow2_Dark;

	public GameObject BackgroundRow3_Light;

	public Vector3 Position
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		DugSprite.gameObject.SetActive(false);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Each call on a light row shifts the background rows another 100 units, so call it once per
	/// tile.
	/// </summary>
	public void SetY(int y)
	{
		Y = y;
		SetRoofSprite("Roof00", Y);
		SetRoofSprite("Roof01", Y);
		SetRoofSprite("Roof02", Y);
		SetRoofSprite("Roof03", Y);
		SetRoofSprite("Roof04", Y);
		SetRoofSprite("RoofLeft", Y);
		SetRoofSprite("RoofRight", Y);
		DugSprite.SetSprite("Dirt_Cavern-Opening-" + LorD(y));
		if (LorD(y) == "L")
		{
			BackgroundRow0_Dark.transform.localPosition -= new Vector3(0f, 100f, 0f);
			BackgroundRow1_Light.transform.localPosition += new Vector3(0f, 100f, 0f);
			BackgroundRow2_Dark.transform.localPosition -= new Vector3(0f, 100f, 0f);
			BackgroundRow3_Light.transform.localPosition += new Vector3(0f, 100f, 0f);
		}
	}

	private void SetRoofSprite(string name, int y)
	{
		transform.Find(name).GetComponent<tk2dSprite>().SetSprite("Dirt_Cavern-Dirt-Top-" + LorD(y));
	}

	/// <summary>
	/// Odd rows give "D" and even rows, zero included, give "L"; for example y = 3 gives "D".
	/// </summary>
	private string LorD(int y)
	{
		return (y % 2 != 0) ? "D" : "L";
	}

	public void SetDug(bool dug, int xColumn, float xPosition)
	{
		if (dug)
		{
			// Only x moves; y and z keep the sprite's current placement.
			DugSprite.transform.localPosition = new Vector3(xPosition, DugSprite.transform.localPosition.y, DugSprite.transform.localPosition.z);
			DugSprite.gameObject.SetActive(true);
			// xColumn must be a valid Roof index.
			Roof[xColumn].SetActive(false);
			transform.Find("BossFogLeft").GetComponent<ParticleSystem>().Stop();
			transform.Find("BossFogRight").GetComponent<ParticleSystem>().Stop();
			transform.Find("BossFogLeft").gameObject.SetActive(false);
			transform.Find("BossFogRight").gameObject.SetActive(false);
		}
		else
		{
			DugSprite.gameObject.SetActive(false);
		}
	}
}
