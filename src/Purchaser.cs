using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using System.Collections.Generic;

using DG.Tweening;


/// <summary>
/// Sells the single non-consumable unlock through Unity IAP. It keeps whether it was bought in an
/// ES2 file under GameControl.currentDir.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener, SavingScript
{
	/// <summary>
	/// These are static, so the store connection outlives this instance, and Start only initializes
	/// while it is unset.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	private static string unlock_game_IDNonConsumable = "unlock_game";
	private static string unlock_game_IDNonConsumableGoogle = "unlock_game";

	[SerializeField] WorldManager _WM;

	Action unlockGame;
	Action unlockFailed;

	void Start ()
	{	
		((SavingScript)this).LoadMethod();

		// _WM must be assigned in the Inspector, or Start throws here.
		_WM.SetPurchaseMethod (BuyGame);

		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
	}

	/// <summary>
	/// Both callbacks are invoked without null checks on the purchase and failure paths, so set
	/// them before any purchase can complete or fail.
	/// </summary>
	internal void SetMethodForUnlockingGame (Action act, Action fail) {
		unlockGame = act;
		unlockFailed = fail;
	}

	/// <summary>
	/// Returns at once when both store references are already set. Otherwise the result arrives
	/// later in OnInitialized or OnInitializeFailed.
	/// </summary>
	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add the non-consumable product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		builder.AddProduct(unlock_game_IDNonConsumable, ProductType.NonConsumable, new IDs(){
			{ unlock_game_IDNonConsumableGoogle, GooglePlay.Name },{ unlock_game_IDNonConsumable, AppleAppStore.Name },
		});

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class' instance. Expect a response either in OnInitialized or in OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}


	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}


	public void BuyConsumable()
	{
	}


	public void BuyNonConsumable()
	{
	}


	public void BuySubscription()
	{
	}


	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				unlockFailed();
				// A failed value of 0 means the product was missing or unavailable. A value of 1
				// means the store was not initialized.
				Analytics.CustomEvent("PurchaseFailed",new Dictionary<string, object> { { "failed",0} });
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			Analytics.CustomEvent("PurchaseFailed",new Dictionary<string, object> { { "failed",1} });
			unlockFailed();
			ErrorMessageInstance.ShowErrorMessage ("PURCHASE FAILED");
			// ... report the product look-up failure situation  
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}


	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}


	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;
	}


	/// <summary>
	/// The store references stay null, so every later BuyProductID goes down the not-initialized
	/// path.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	private void BuyGame()
	{
		Analytics.CustomEvent("TriedToPurchase",new Dictionary<string, object> { { "purchaseGame",0} });
		BuyProductID(unlock_game_IDNonConsumable);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{	
		// A non-consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, unlock_game_IDNonConsumable, StringComparison.Ordinal))
		{

			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// The flag is set and saved before unlockGame runs, so it is already on disk when the
			// callback executes.
			purchasedGame = true;

			((SavingScript)this).SaveMethod();

			unlockGame();

		}
		// Or ... an unknown product has been purchased by this user.
		else 
		{
			unlockFailed();
			ErrorMessageInstance.ShowErrorMessage ("PURCHASE FAILED");
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}


		// Return a flag indicating whether this product has completely been received, or if the application 
		// needs to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending 
		// when storing purchases locally, such as to a web server, before completing.
		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// This logs as "Purchase" with failed 0, unlike the "PurchaseFailed" events in
		// BuyProductID.
		Analytics.CustomEvent("Purchase",new Dictionary<string, object> { { "failed",0} });

		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", 
			product.definition.storeSpecificId, failureReason));

		unlockFailed();
		ErrorMessageInstance.ShowErrorMessage ("PURCHASE FAILED");
	}

	internal bool PurchasedGame {
		get {
			return purchasedGame;
		}
	}

	bool purchasedGame;

	//Saving

	void SavingScript.LoadMethod () {
		if (ES2.Exists (GameControl.currentDir + "Purchaser/purchase.es")) {
			purchasedGame = ES2.Load<bool> (GameControl.currentDir + "Purchaser/purchase.es" + "?tag=purchasedGame" + "&encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password + purchasedGame.GetHashCode().ToString ());

		} else {
			// With no file yet, this writes false so later loads find one.
			SetDefaultValues ();
		}
	}

	void SetDefaultValues () {
		purchasedGame = false;

		((SavingScript)this).SaveMethod ();
	}

	/// <summary>
	/// Deletes the file without rewriting it. The next LoadMethod creates it again with false.
	/// </summary>
	void SavingScript.ResetSave () {
		purchasedGame = false;

		ES2.Delete (GameControl.currentDir + "Purchaser/purchase.es");
	}

	void SavingScript.SaveMethod () {
		ES2.Save (purchasedGame, GameControl.currentDir + "Purchaser/purchase.es" + "?tag=purchasedGame" + "&encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password + purchasedGame.GetHashCode().ToString ());
	}
}
