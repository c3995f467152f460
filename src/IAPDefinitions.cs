/*
 * Defines the in-app purchase catalogue: each IAPDefinition records a store product ID, whether it
 * is consumable, the diamonds it grants, whether it hides ads or unlocks the jeweller, and a base
 * price. A static constructor fills the IAPs dictionary once, keyed by IAPType. Lookups go either
 * by type, straight through the dictionary, or by product ID string, which GetIAPType maps back to
 * a type through a fixed chain of comparisons before the dictionary is read.
 */
using Dig.Common;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

namespace Dig
{
	public class IAPDefinition
	{
		public ObscuredString ID = string.Empty;
		public IAPDefinitions.IAPType IAPType;
		public IAPDefinitions.IAPCategory Category;
		public ObscuredInt Diamonds = 0;
		public ObscuredBool HidesAds = false;
		public ObscuredBool UnlocksJeweller = false;
		public ObscuredDouble BasePrice = 0;

		public IAPDefinition(string id, IAPDefinitions.IAPType iapType, IAPDefinitions.IAPCategory cat, int diamonds, bool hidesAds, bool unlocksJeweller, double basePrice)
		{
			ID = id;
			IAPType = iapType;
			Category = cat;
			Diamonds = diamonds;
			HidesAds = hidesAds;
			UnlocksJeweller = unlocksJeweller;
			BasePrice = basePrice;
		}

		/// <summary>
		/// Drops the shared product-ID prefix, so the remove-ads product yields removeads.
		/// </summary>
		public string SimpleID{
			get{
				return ID.ToString().Replace("com.selrivik.", string.Empty);
			}
		}
	}

	public static class IAPDefinitions
	{
		public enum IAPCategory
		{
			Consumable,
			NonConsumable
		}
		public enum IAPType
		{
			None,
			RemoveAds,
			Jeweller,
			Special1,
			Special2,
			Castle1,
			Castle2,
			Castle3,
			Diamonds1,
			Diamonds2,
			Diamonds3,
			Diamonds4
		}

		/// <summary>
		/// Holds one entry for each IAPType except None.
		/// </summary>
		public static Dictionary<IAPType, IAPDefinition> IAPs;

		static IAPDefinitions()
		{
			IAPs = new Dictionary<IAPType, IAPDefinition>();

			IAPs.Add(IAPType.RemoveAds, new IAPDefinition("com.selrivik.removeads", IAPType.RemoveAds, IAPCategory.NonConsumable, 0, true, false, 1.99));
			IAPs.Add(IAPType.Jeweller, new IAPDefinition("com.selrivik.jeweller", IAPType.Jeweller, IAPCategory.NonConsumable, 0, true, true, 4.99));

			// These non-consumables grant diamonds as well as their unlocks, 1500 and 4000
			// respectively.
			IAPs.Add(IAPType.Special1, new IAPDefinition("com.selrivik.special1", IAPType.Special1, IAPCategory.NonConsumable, 1500, true, true, 3.99));
			IAPs.Add(IAPType.Special2, new IAPDefinition("com.selrivik.special2", IAPType.Special2, IAPCategory.NonConsumable, 4000, true, false, 9.99));

			IAPs.Add(IAPType.Castle1, new IAPDefinition("com.selrivik.castle1", IAPType.Castle1, IAPCategory.NonConsumable, 0, true, false, 4.99));
			IAPs.Add(IAPType.Castle2, new IAPDefinition("com.selrivik.castle2", IAPType.Castle2, IAPCategory.NonConsumable, 0, true, false, 4.99));
			IAPs.Add(IAPType.Castle3, new IAPDefinition("com.selrivik.castle3", IAPType.Castle3, IAPCategory.NonConsumable, 0, true, false, 4.99));

			// The four diamond packs are the only consumables and the only products that do not
			// hide ads.
			IAPs.Add(IAPType.Diamonds1, new IAPDefinition("com.selrivik.diamonds1", IAPType.Diamonds1, IAPCategory.Consumable, 1500, false, false, 1.99));
			IAPs.Add(IAPType.Diamonds2, new IAPDefinition("com.selrivik.diamonds2", IAPType.Diamonds2, IAPCategory.Consumable, 4000, false, false, 3.99));
			IAPs.Add(IAPType.Diamonds3, new IAPDefinition("com.selrivik.diamonds3", IAPType.Diamonds3, IAPCategory.Consumable, 10000, false, false, 7.99));
			IAPs.Add(IAPType.Diamonds4, new IAPDefinition("com.selrivik.diamonds4", IAPType.Diamonds4, IAPCategory.Consumable, 30000, false, false, 19.99));
		}

		/// <summary>
		/// Throws KeyNotFoundException for IAPType.None, which has no entry.
		/// </summary>
		public static string GetProductID(IAPType type)
		{
			return IAPs[type].ID;
		}

		public static IAPDefinition GetIAPDefinition(IAPType type)
		{
			return IAPs[type];
		}

		/// <summary>
		/// Returns null for an unrecognised ID instead of throwing.
		/// </summary>
		public static IAPDefinition GetIAPDefinition(string id)
		{
			IAPType type = GetIAPType(id);

			if (type == IAPType.None)
				return null;

			return IAPs[type];
		}

		/// <summary>
		/// Has to match the IDs used in the static constructor; an ID present there but absent here
		/// resolves to None, so lookup by string returns null for it.
		/// </summary>
		public static IAPType GetIAPType(string id)
		{
			if (id == "com.selrivik.removeads")
				return IAPType.RemoveAds;
			if (id == "com.selrivik.jeweller")
				return IAPType.Jeweller;
			if (id == "com.selrivik.special1")
				return IAPType.Special1;
			if (id == "com.selrivik.special2")
				return IAPType.Special2;
			if (id == "com.selrivik.castle1")
				return IAPType.Castle1;
			if (id == "com.selrivik.castle2")
				return IAPType.Castle2;
			if (id == "com.selrivik.castle3")
				return IAPType.Castle3;
			if (id == "com.selrivik.diamonds1")
				return IAPType.Diamonds1;
			if (id == "com.selrivik.diamonds2")
				return IAPType.Diamonds2;
			if (id == "com.selrivik.diamonds3")
				return IAPType.Diamonds3;
			if (id == "com.selrivik.diamonds4")
				return IAPType.Diamonds4;

			return IAPType.None;
		}
	}
}
