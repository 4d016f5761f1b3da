/*
 * Lists the three kinds a shop item can be.
 */
using UnityEngine;

namespace TALDEVIO {
	[System.Serializable]
	public enum ShopItemType
	{
		/// <summary>
		/// Members take the default values 0, 1 and 2 in order.
		/// </summary>
		Rewardable,
		Unlockable,
		Equippable
	}
}
