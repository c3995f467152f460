/*
 * Builds a scrollable list of achievement cards once in Awake and shows or hides it as a popup.
 * Awake creates one card per entry in Utils.AchievementList and stacks the cards downward by each
 * card's Height. It then sets the scroll range from the total height. Show refreshes every card.
 * When Show is animated, it hides the off-screen cards until the popup raises FinishedAnimating,
 * and the handler then shows all cards again. The close button and the hardware back button both
 * lead to Hide(true).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime.TileMap;
using Dig.Common;

namespace Dig
{
	public class AchievementsScreen : MonoBehaviour
	{
		public GameObject Prefab_AchievementCard;
		public MenuScroll MenuScroll;
		public PopupDialog PopupScript;
		public Transform AchievementCardParent;

		/// <summary>
		/// Cards are kept in the same order as Utils.AchievementList, so list index i is also the
		/// achievement index passed to SetupAchievement.
		/// </summary>
		List<AchievementCardScript> AchievementCards = new List<AchievementCardScript>();

		void Awake ()
		{
			PopupScript.FinishedAnimating += new EventHandler(HandleFinishedAnimating);

			// Running top offset of the next card, negated so cards stack downward. For example,
			// heights of 100 and 120 place the first two cards at 0 and -100 and leave y at 220.
			var y = 0.0f;
			for (int i = 0; i < Utils.AchievementList.Count; ++i)
			{
				var card = GameObject.Instantiate(Prefab_AchievementCard);
				card.transform.parent = AchievementCardParent;
				card.name = "AchievementCard_" + i.ToString();
				AchievementCards.Add(card.GetComponent<AchievementCardScript>());
				AchievementCards[i].SetupAchievement(i);
				AchievementCards[i].transform.localPosition = new Vector3(0, -y, 0);
				y += AchievementCards[i].Height;

				// Only the final card is flagged as the last item.
				if (i == Utils.AchievementList.Count - 1)
				{
					AchievementCards[i].SetAsLastItem(true);
				}
			}

			// The scroll range is the stack height minus 325, so 1000 units of cards scroll 675. A
			// stack shorter than 325 gives a negative range.
			MenuScroll.SetMaxRange(y - 325.0f);

			// Event listeners
			foreach (var buttonObject in GameObject.FindGameObjectsWithTag("AchievementButton"))
			{
				var buttonScript = buttonObject.GetComponent<tk2dButton>();
				buttonScript.ButtonPressedEvent += HandleButtonPressedEvent;
			}
		}

		// Use this for initialization
		void Start ()
		{
			// Zeroes only x and keeps y and z, then closes without animation so the screen starts
			// hidden.
			gameObject.transform.localPosition = new Vector3(0, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);

			Hide(false);
		}
		
		// Update is called once per frame
		void Update ()
		{
		}

		void HandleFinishedAnimating (object sender, EventArgs e)
		{
			ShowAllCards();
		}

		private void HideCardsOffScreen()
		{
			for (int i = 0; i < AchievementCards.Count; ++i)
			{
				AchievementCards[i].HideIfOffScreen();
			}
		}

		private void ShowAllCards()
		{
			for (int i = 0; i < AchievementCards.Count; ++i)
			{
				AchievementCards[i].Show();
			}
		}

		public void Show(bool animate)
		{
			MenuScroll.Reset();

			// Display panels
			gameObject.SetActive(true);
			PopupScript.Show(animate);

			// Updates
			for (int i = 0; i < AchievementCards.Count; ++i)
			{
				AchievementCards[i].RefreshAchievement();
			}

			if (animate)
			{
				// While the popup animates in, only on-screen cards stay visible;
				// HandleFinishedAnimating shows the rest once it ends.
				HideCardsOffScreen();
			}
			else
			{
				ShowAllCards();
			}
		}

		public void Hide(bool animate)
		{
			// Hide panel
			PopupScript.Hide(animate);

			if (animate)
			{
				HideCardsOffScreen();
			}
		}

		void HandleButtonPressedEvent (tk2dButton source)
		{
			switch (source.name)
			{
				case "Achievements_Close":
					{
						Hide (true);
						break;
					}
			}
		}

		/// <summary>
		/// Returns true when this popup was showing and the back press was used to close it.
		/// </summary>
		public bool HandleBackButton ()
		{
			// Should we close dialog?
			var ret = false;

			// Only respond to hardware back button if popup is apparent
			if (PopupScript.IsActive())
			{
				Hide (true);
				ret = true;
			}

			return ret;
		}
	}
}
