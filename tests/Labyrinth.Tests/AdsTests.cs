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
		web = WebTests.Serve();
	}

	public override void Dispose()
	{
		web.Stop();
		base.Dispose();
	}

	static void Video(string target)
	{
		Gui.rewardedTarget = target;
		Gui.TriggerEvent("PlayRewardedVideo");
		EngineHost.Step();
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
		Touch("Bottom");
		Video("continue");
		Assert.Equal(("Level_Run", 5), (Gui.state, ScoreManager.Instance.Coins));
		Data.ShowNextAds = 0;
		Touch("Target");
		EngineHost.Run(1.6f);
		Assert.Equal((1, true), (ads.InterstitialsShown, ads.InterstitialLoaded));

		RunUntil(() => Gui.state == "Level_Win");
		Gui.TriggerEvent("goSelect");
		Gui.TriggerEvent("OpenStore");
		int coins = ScoreManager.Instance.Coins;
		Video("coins");
		Assert.Equal(("Level_Select", coins + 1), (Gui.state, ScoreManager.Instance.Coins));
		Gui.OpenPreview(6);
		Video("level");
		Assert.Equal(("Level_Select", 0), (Gui.state, Data.LevelStars[6]));
		Assert.Equal(3, Advertisement.Shows.Count);
		Assert.Empty(EngineHost.Exceptions);
	}
}
