using UnityEngine;

namespace Dig
{
	public class GroundTileBackgroundScript: MonoBehaviour
	{
		//Public Properties
		public GameObject Prefab_DirtUnderlaySprite;
		public tk2dSprite BackgroundSprite;
		public BoxCollider2D WallNorth;
		public BoxCollider2D WallEast;
		public BoxCollider2D WallSouth;
		public BoxCollider2D WallWest;
		
		//Unity Methods
		// Use this for initialization
		void Start()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
		}
		
		//Public Methods
		public void CreateStoneBackground(int y)
		{
			// Adds a new child on every call. z is y * -0.0001, so y = 50 gives z = -0.005, and
			// each larger y gets a smaller z.
			tk2dSprite sprite = Instantiate(Prefab_DirtUnderlaySprite).GetComponent<tk2dSprite>();
			sprite.transform.parent = gameObject.transform;
			sprite.transform.localPosition = new Vector3(0, 0, y * -0.0001f);
			sprite.SetSprite("Dirt_Stone-BG-01");
		}
	}
}
