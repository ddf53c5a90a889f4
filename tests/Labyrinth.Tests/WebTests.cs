/*
 * Runs the game as a web player on a portal page against a local HTTP stub. The constructor starts
 * the stub through Serve for every test, and Dispose stops it before the base cleanup. Serve
 * listens on a loopback port, points EngineHost.WebProxy at it and answers by request path. Start
 * loads the Loading scene and answers each ExternalEval SendMessage call with the query or the
 * page address until the title shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class WebTests : GameTest
{
	readonly TcpListener web;

	public WebTests()
	{
		web = Serve();
	}

	public override void Dispose()
	{
		web.Stop();
		base.Dispose();
	}

	// The game's web host on 127.0.0.1 as EngineHost.WebProxy: answers by path, at most 20 requests; a test stops it in Dispose.
	internal static TcpListener Serve()
	{
		// Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		EngineHost.WebProxy = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		Task.Run(() => {
			// After 20 connections the loop ends, and further requests are no longer answered.
			for (int i = 0; i < 20; i++) {
				using (TcpClient c = l.AcceptTcpClient()) {
					// A client that sends nothing makes ReadLine fail after 2 seconds instead of
					// blocking the loop.
					c.ReceiveTimeout = 2000;
					NetworkStream s = c.GetStream();
					StreamReader r = new StreamReader(s);
					// The request line is "METHOD URI VERSION". Because the game reaches this stub
					// as a proxy, the URI is absolute, so Uri can parse it and give the path.
					string path = new Uri(r.ReadLine().Split(' ')[1]).AbsolutePath;
					// Headers are read and dropped up to the blank line that ends them.
					while (!string.IsNullOrEmpty(r.ReadLine())) { }
					// The interstitial list, the store links and the new-games entry get fixed
					// texts; any other path, such as the new-games image, gets "PNG".
					byte[] body = Encoding.UTF8.GetBytes(path == "/services/mobile/labyrinthone_interstitials.txt" ? "admob"
						: path == "/storepaths/labyrinth.txt" ? "apple|http://a.example,google|http://g.example,win|none"
						: path == "/newgames/newgames_lone.txt" ? "http://new.example/game,http://new.example/img.png" : "PNG");
					// Content-Length and Connection: close tell the client where the body ends.
					s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n"));
					s.Write(body);
				}
			}
		});
		return l;
	}

	const string Page = "http://www.gameportal.example/classic-labyrinth/";

	// The web player on the portal's page: the page answers each of the game's ExternalEval calls by sending the named method to the named object with its query string or address.
	static void Start(string query)
	{
		Application.isWebPlayer = true;
		Application.srcValue = Application.absoluteURL = "http://www.meltano.example/wp-content/games/manual/classic-labyrinth.unity3d";
		EngineHost.LoadScene("Loading");
		int answered = 0;
		RunUntil(() => {
			// answered persists across polls, so each recorded call is answered once, even as new
			// calls arrive.
			for (; answered < EngineHost.ExternalEvals.Count; answered++) {
				// The groups are the target object, the method and the location property the page
				// would pass.
				Match call = Regex.Match(EngineHost.ExternalEvals[answered], @"SendMessage\('(\w+)', '(\w+)', parent\.location\.(\w+)\)");
				// For "search" the query alone is sent; for any other property, the page address
				// with the query is sent.
				GameObject.Find(call.Groups[1].Value).SendMessage(call.Groups[2].Value, call.Groups[3].Value == "search" ? query : Page + query);
			}
			return Gui && Gui.state == "Title";
		});
	}

	[Fact]
	public void UrlStarsLinksAndNewGamesFromTheWeb()
	{
		Start("?stars=3x3x3x3x3x3&referrer=portal");
		// Waits up to a second for the new-games image to arrive.
		RunUntil(() => Main.Instance.NewGamesTexture, 1);
		Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 0 }, Data.LevelStars[..7]);
		Assert.Equal(Page + "?stars=3x3x3x3x3x3&referrer=portal", ExternalInfo.HRef);
		EngineHost.ExternalEvals.Clear();
		Main.Instance.MoreLevels();
		Main.Instance.MobileGames("Btn_Playstore");
		Main.Instance.MoreGames();
		// MoreLevels leaves for the portal with the stars written out in full and the referrer set
		// to labyrinth. The Playstore button opens the google link from the store paths.
		Assert.Equal(new[] { "top.location.href='http://www.gameportal.example/classic-labyrinth/?stars=3x3x3x3x3x3x0x0x0x0x0x0x"
			+ string.Concat(Enumerable.Repeat("-1x", 16)) + "0x&referrer=labyrinth'", "top.location.href='http://g.example'" }, EngineHost.ExternalEvals);
		Assert.Equal("com.pmads.BaseActivity.show", EngineHost.JavaCalls[0]);
		Assert.Equal("http://new.example/game", Main.Instance.NewGamesPath);
		Assert.Equal("PNG", Encoding.UTF8.GetString(Main.Instance.NewGamesTexture.bytes));
		Assert.Equal("admob", SettingsManager.Instance.InterstitialNetwork);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Without a web host the requests fail and the game goes on without links, new games or an interstitial network.
	[Fact]
	public void WithoutTheWebHostTheGameTakesItsErrorPaths()
	{
		// With no proxy, every web request fails.
		EngineHost.WebProxy = null;
		Start("?stars=3x3x3x3x3x3");
		// One more frame lets the failure handlers run before the checks.
		EngineHost.Step();
		Assert.Null(Main.Instance.StoreLinks);
		Assert.Equal(("none", ""), (Main.Instance.NewGamesPath, SettingsManager.Instance.InterstitialNetwork));
		Assert.Empty(EngineHost.Exceptions);
	}
}
