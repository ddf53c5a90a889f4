using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests : GameTest
{
	readonly TcpListener web;

	public AdsTests()
	{
		// The listener is stopped in Dispose before the base class removes the saves, so its port
		// is freed before the next test opens one.
		web = WebTests.Serve();
	}

	public override void Dispose()
	{
		web.Stop();
		base.Dispose();
	}

	[Fact]
	public void BannersInterstitialAndRewardedVideos()
	{
		StartGame();
		AndroidAdMobController ads = AndroidAdMobController.Instance;
		Assert.Empty(ads.Banners);
		Gui.TriggerEvent("goSelect");
		Assert.True(ads.Banners.Single().IsVisible);
		Gui.TriggerEvent("goTitle");
		Assert.False(ads.Banners.Single().IsVisible);

		OpenLevel(0);
		RunLevel();
		// With the ad counter at 0 this turn is one that shows an interstitial, so exactly one is
		// shown after this win and the next one is loaded.
		Data.ShowNextAds = 0;
		Touch("Target");
		EngineHost.Run(1.6f);
		Assert.Equal((1, true), (ads.InterstitialsShown, ads.InterstitialLoaded));

		RunUntil(() => Gui.state == "Level_Win");
		Gui.TriggerEvent("goSelect");
		Gui.TriggerEvent("OpenStore");
		int coins = ScoreManager.Instance.Coins;
		// A skipped video gives nothing. Only a finished one adds a coin, and both count as shows.
		Video("Store/Btn_Rewarded_Video", ShowResult.Skipped);
		Assert.Equal(("Level_Select", coins), (Gui.state, ScoreManager.Instance.Coins));
		Gui.TriggerEvent("OpenStore");
		Video("Store/Btn_Rewarded_Video");
		Assert.Equal(("Level_Select", coins + 1), (Gui.state, ScoreManager.Instance.Coins));
		Assert.Equal(2, Advertisement.Shows.Count);
		Assert.Empty(EngineHost.Exceptions);
	}
}
