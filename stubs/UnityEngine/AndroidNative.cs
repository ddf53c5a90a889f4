// Stand-in for Android Native (Stan's Assets) billing and AdMob: only the members the game's scripts call. Nothing is paid or shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchaseTemplate {
	public string SKU;
}

public class GoogleProductTemplate {
	public string SKU;
	public string Title;
}

public class BillingResult {
	public bool IsSuccess;
	public int Response;
	public string Message;
	public GooglePurchaseTemplate Purchase;

	public BillingResult (int response, string message, string sku) {
		IsSuccess = response == 0;
		Response = response;
		Message = message;
		if (sku != null) { Purchase = new GooglePurchaseTemplate(); Purchase.SKU = sku; }
	}
}

public class AndroidInventory {
	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public List<string> Purchased = new List<string>();
	public bool IsProductPurchased (string sku) { return Purchased.Contains(sku); }
}

// Answers on the next frame, as Google Play does, and UNPAID: a purchase fails (user canceled) unless a test called MarkBought for that SKU.
public class AndroidInAppPurchaseManager {
	static AndroidInAppPurchaseManager client;
	public static AndroidInAppPurchaseManager Client { get { return client ?? (client = new AndroidInAppPurchaseManager()); } }

	public static event Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished, ActionProductPurchased, ActionProductConsumed;

	public List<string> Skus = new List<string>();
	public AndroidInventory Inventory = new AndroidInventory();
	public bool IsConnected;
	readonly List<string> paid = new List<string>();

	public void AddProduct (string sku) { if (!Skus.Contains(sku)) Skus.Add(sku); }

	public void Connect () {
		IsConnected = true;
		StandInCallbacks.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(0, "OK", null)));
	}

	public void RetrieveProducDetails () {
		Inventory.Products.Clear();
		foreach (string sku in Skus) {
			GoogleProductTemplate p = new GoogleProductTemplate();
			p.SKU = sku;
			p.Title = sku;
			Inventory.Products.Add(p);
		}
		StandInCallbacks.Later(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(0, "OK", null)));
	}

	public void Purchase (string sku) {
		BillingResult r;
		if (!IsConnected) r = new BillingResult(3, "Not connected", sku);
		else if (Inventory.IsProductPurchased(sku)) r = new BillingResult(7, "Item already owned", sku);
		else if (!paid.Contains(sku)) r = new BillingResult(1, "User canceled (unpaid stand-in)", sku);
		else { Inventory.Purchased.Add(sku); r = new BillingResult(0, "OK", sku); }
		StandInCallbacks.Later(() => ActionProductPurchased?.Invoke(r));
	}

	public void Consume (string sku) {
		bool owned = Inventory.Purchased.Remove(sku);
		BillingResult r = owned ? new BillingResult(0, "OK", sku) : new BillingResult(8, "Item not owned", sku);
		StandInCallbacks.Later(() => ActionProductConsumed?.Invoke(r));
	}

	// FOR TESTS ONLY: this account pays for sku from now on; alreadyOwned puts it in the inventory too (bought on an earlier run).
	public static void MarkBought (string sku, bool alreadyOwned = false) {
		if (!Client.paid.Contains(sku)) Client.paid.Add(sku);
		if (alreadyOwned && !Client.Inventory.IsProductPurchased(sku)) Client.Inventory.Purchased.Add(sku);
	}

	public static void ResetStandIn () {
		client = null;
		ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = ActionProductConsumed = null;
	}
}

public enum GADBannerSize { BANNER, SMART_BANNER }

public class GoogleMobileAdBanner {
	public bool ShowOnLoad = true;
	public bool IsVisible { get; private set; } = true;

	public void Show () { IsVisible = true; }
	public void Hide () { IsVisible = false; }
}

public class AndroidAdMobController {
	static AndroidAdMobController instance;
	public static AndroidAdMobController Instance { get { return instance ?? (instance = new AndroidAdMobController()); } }

	public event Action OnInterstitialLoaded, OnInterstitialClosed;
	public bool InterstitialLoaded;
	public int InterstitialsShown;
	public List<GoogleMobileAdBanner> Banners = new List<GoogleMobileAdBanner>();

	/// <summary>
	/// Both ignore their ids and do nothing, unlike the plug-in, which registers these ad unit ids.
	/// </summary>
	public void Init (string bannerId, string interstitialId) { }
	public void SetInterstisialsUnitID (string id) { }

	/// <summary>
	/// Loading completes at once and OnInterstitialLoaded fires inside this call, whereas a real ad
	/// load is a network request that reports back later.
	/// </summary>
	public void LoadInterstitialAd () {
		InterstitialLoaded = true;
		OnInterstitialLoaded?.Invoke();
	}

	// The player closes the ad on the next frame (as the real callback comes later, not inside this call).
	public void ShowInterstitialAd () {
		if (!InterstitialLoaded) return;
		InterstitialLoaded = false;
		InterstitialsShown++;
		StandInCallbacks.Later(() => OnInterstitialClosed?.Invoke());
	}

	/// <summary>
	/// anchor and size are ignored here; a real banner is placed at the anchor and sized by them.
	/// </summary>
	public GoogleMobileAdBanner CreateAdBanner (TextAnchor anchor, GADBannerSize size) {
		GoogleMobileAdBanner b = new GoogleMobileAdBanner();
		Banners.Add(b);
		return b;
	}

	public static void ResetStandIn () { instance = null; }
}

// Delivers the plug-ins' callbacks on the next frame.
public class StandInCallbacks : MonoBehaviour {
	static StandInCallbacks runner;
	static readonly List<Action> pending = new List<Action>();

	public static void Later (Action a) {
		pending.Add(a);
		if (runner == null) {
			GameObject go = new GameObject("StandInCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<StandInCallbacks>();
		}
	}

	void Update () {
		Action[] now = pending.ToArray();
		pending.Clear();
		foreach (Action a in now) a();
	}

	public static void ResetStandIn () { pending.Clear(); runner = null; }
}
