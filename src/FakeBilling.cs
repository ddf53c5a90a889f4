/*
 * Handles only the "coins_unlimited" item, enabling it through GameData and closing the store;
 * other items do nothing.
 */
using UnityEngine;

public static class FakeBilling {

	public static void purchase (string item) {
		
		if (item == "coins_unlimited") {
			GameData.Instance.EnableUnlimited(false);
			GUIRoot.Instance.Locked = false;
			if (!GUIRoot.Instance.Locked) {
				GUIRoot.Instance.TriggerEvent ("CloseStore", -1);
			}
		}
		
	}


}
