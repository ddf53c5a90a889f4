/*
 * Tests the store against the billing stub. A buy only takes effect once
 * AndroidInAppPurchaseManager.MarkBought has marked the item, and an unlimited item already owned
 * is applied at start.
 */
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	[Fact]
	public void StoreSellsOnlyWhatBillingReportsPaid()
	{
		StartGame();
		Gui.TriggerEvent("goSelect");
		Gui.TriggerEvent("OpenStore");
		Assert.True(Shown("Store/Btn_Buy_Coins_1"));
		Gui.BuyItem("coins_pack01");
		Gui.BuyItem("coins_unlimited");
		EngineHost.Run(0.1f);
		// Purchases not marked as paid change nothing: coins stay at the first-run 5, Unlimited is
		// 0, and the GUI is not locked.
		Assert.Equal((5, 0, false), (ScoreManager.Instance.Coins, Data.Unlimited, Gui.Locked));
		AndroidInAppPurchaseManager.MarkBought("coins_pack01");
		Gui.BuyItem("coins_pack01");
		EngineHost.Run(0.1f);
		// The paid coin pack adds 50 coins (5 to 55) and sets ShowAds to 0.
		Assert.Equal((55, 0), (ScoreManager.Instance.Coins, Data.ShowAds));
		AndroidInAppPurchaseManager.MarkBought("coins_unlimited");
		Gui.BuyItem("coins_unlimited");
		EngineHost.Run(0.1f);
		// Unlimited sets coins to 999 and Unlimited to 1.
		Assert.Equal((999, 1, 0, false), (ScoreManager.Instance.Coins, Data.Unlimited, Data.ShowAds, Gui.Locked));
		Gui.TriggerEvent("CloseStore");
		Assert.Equal("Level_Select", Gui.state);
		Assert.False(Shown("Store"));
		Gui.GroupChange(1);
		// After unlimited, the level 7 button in group 1 is in the Normal state.
		Assert.Equal(UIButtonColor.State.Normal, ButtonState("Level_Select/Btns2/Btn_Level_7"));
	}

	// A reinstall: fresh saves, the account owns unlimited.
	[Fact]
	public void UnlimitedBoughtEarlierIsRestoredAtStart()
	{
		AndroidInAppPurchaseManager.MarkBought("coins_unlimited", alreadyOwned: true);
		StartGame();
		EngineHost.Run(0.1f);
		Assert.Equal((999, 1, 0), (ScoreManager.Instance.Coins, Data.Unlimited, Data.ShowAds));
	}
}
