/*
 * Connects to Android in-app billing through AndroidInAppPurchaseManager and applies purchases to
 * the game. init registers three products and the handlers once, then connects. The connection
 * handler requests product details; when they arrive, pending coin packs are consumed and an owned
 * unlimited item is applied again. A purchase locks the GUI. Unlimited is applied as soon as it is
 * bought, while coin packs are first consumed and only then grant coins, turn off ads and unlock
 * the GUI.
 */
using UnityEngine;

public class GameBillingManager : MonoBehaviour
{	
	//consume from market
	public const string COINS_ITEM		= "small_coins_bag";
	/// <summary>
	/// This and COINS_ITEM are not registered by init.
	/// </summary>
	public const string COINS_BOOST		= "coins_bonus";
	public const string COINS_PACK01		= "coins_pack01";
	public const string COINS_PACK02		= "coins_pack02";
	//non-consume from market
	public const string COINS_UNLIMITED		= "coins_unlimited";
	
	/// <summary>
	/// Makes init a one-time step, so the handlers are never added twice.
	/// </summary>
	static bool ListnersAdded = false;
	
	/// <summary>
	/// Set only after product details load successfully.
	/// </summary>
	private static bool _isInited = false;
	
	public static void init()
	{
		if (ListnersAdded == false )
		{
			AndroidInAppPurchaseManager.Client.AddProduct (COINS_PACK01);
			AndroidInAppPurchaseManager.Client.AddProduct (COINS_PACK02);

			AndroidInAppPurchaseManager.Client.AddProduct (COINS_UNLIMITED);

			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

			AndroidInAppPurchaseManager.Client.Connect ();

			ListnersAdded = true;
		}
	}

	public static void purchase(string SKU)
	{
		Debug.Log("buying "+SKU);
		// The GUI stays locked until a purchase or consume handler unlocks it.
		GUIRoot.Instance.Locked = true;
		AndroidInAppPurchaseManager.Client.Purchase(SKU);
	}
	
	public static void consume(string SKU)
	{
		AndroidInAppPurchaseManager.Client.Consume(SKU);
	}

	public static bool isInited
	{
		get { return _isInited; }
	}
	
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) 
	{
		switch(purchase.SKU) {
		case COINS_PACK01:
			// Coins are granted only after the consume succeeds, in OnProcessingConsumeProduct.
			consume(COINS_PACK01);
			break;

		case COINS_PACK02:
			consume(COINS_PACK02);
			break;
		case COINS_UNLIMITED:
			GUIRoot.Instance.Locked = false;
			GameData.Instance.EnableUnlimited(true);
			break;
		}
	}
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) 
	{
		switch(purchase.SKU) {
		case COINS_PACK01:
			GUIRoot.Instance.Locked = false;
			// Pack 01 grants 50 coins and pack 02 grants 100; both also turn ads off.
			ScoreManager.Instance.IncreaseCoins (50);
			GameData.Instance.DisableAds();
			break;

		case COINS_PACK02:
			GUIRoot.Instance.Locked = false;
			ScoreManager.Instance.IncreaseCoins (100);
			GameData.Instance.DisableAds();
			break;

		}
	}

	//Event Handlers	
	private static void OnProductPurchased(BillingResult result) 
	{
		if (result.IsSuccess) {
			OnProcessingPurchasedProduct (result.Purchase);
		} else {
			GUIRoot.Instance.Locked = false;
		}
		
		Debug.Log ("Purchased Responce: " + result.Response.ToString()  + " " + result.Message);
	}

	private static void OnProductConsumed(BillingResult result) {

		if (result.IsSuccess) {
			OnProcessingConsumeProduct (result.Purchase);
		}
		
		Debug.Log ("Cousume Responce: " + result.Response.ToString()  + " " + result.Message);
	}
	
	private static void OnBillingConnected(BillingResult result) {
		// Unsubscribes at once, so this handler runs for one setup result only.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

		if (result.IsSuccess) {
			//Store connection is Successful. Next we loading product and customer purchasing details
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}

		Debug.Log ("Connection Responce: " + result.Response.ToString()  + " " + result.Message);
	}
	
	private static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

		if (result.IsSuccess) {
			UpdateStoreData ();
			_isInited = true;
		}
	}
	
	private static void UpdateStoreData () {
		foreach (GoogleProductTemplate template in AndroidInAppPurchaseManager.Client.Inventory.Products) {
			Debug.Log ("Loaded product: " + template.Title);
		}
		
		// Consuming here fires OnProductConsumed, so a pack that was bought earlier but never
		// consumed is credited now.
		if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_PACK01)) { // Item isn't consumed yet
			consume(COINS_PACK01);
		}
	
	
		if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_PACK02)) { // Item isn't consumed yet
			consume(COINS_PACK02);
		}
	
		if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(COINS_UNLIMITED)) {
			// Passing false applies an owned unlimited item without sending the commerce event.
			GameData.Instance.EnableUnlimited(false);
		}
	}
}
