/*
 * Runs the shop screen, where nav buttons switch between currency views and coin bundles are
 * filled from the "transaction" config. Buying coins asks for confirmation, then calls the Parse
 * cloud function game_BuyCoins, which returns the team's new coin and diamond totals. Purchases
 * completed through Unibiller are sent with their receipt to game_MakePurchase, and the returned
 * diamond total updates the active team. Buttons map to views and entry views by index, so
 * m_currencyViews must line up with m_currencyViewButtons, and m_coinIAPEntryViews with
 * m_coinIAPBuyButtons. While a server call runs, a status label and background mask block input;
 * both are cleared two seconds after the result is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using Boomlagoon.JSON;
using Unibill;

public class ShopView : MonoBehaviour {
	/// <summary>
	/// Display data for one coin bundle. It is built from config in InitCoinEntryViewData and
	/// passed to the matching CoinIAPEntryView.
	/// </summary>
	[System.Serializable] public struct CoinIAPData {
		public string m_productID;
		public string m_title;
		public string m_description;
		public int m_coinsAwarded;
		public int m_diamondPrice;
		public CoinIAPData(string productID, string title, string description, int coinsAwarded, int diamondPrice) {
			m_productID = productID;
			m_title = title;
			m_description = description;
			m_coinsAwarded = coinsAwarded;
			m_diamondPrice = diamondPrice;
		}
	}
	
	
	#region Serialize field
	[SerializeField] private GameObject[] m_currencyViews;
	[SerializeField] private UIButton[] m_currencyViewButtons;
	
	[SerializeField] private CoinIAPEntryView[] m_coinIAPEntryViews;
	[SerializeField] private UIButton[] m_coinIAPBuyButtons;
	
	[SerializeField] private TutorialState m_tutorialShop;
	
	[SerializeField] private UILabel m_statusLabel;
	
	[SerializeField] private Color m_selectedNavButtonColor;
	[SerializeField] private Color m_deselectedNavButtonColor;
	[SerializeField] private Transform m_SelecteViewGradientTrans;

	#endregion
	
	#region UNITY
	private void Start() {
		foreach (UIButton view in m_currencyViewButtons) {
			EventDelegate.Add(view.onClick, HandleCurrencyViewButtonClicked);
		}
		
		// Entry views are filled only if ConfigData is already initialised at Start; nothing here
		// tries again later.
		if (MonoSingleton<ConfigData>.IsInitialized) {
			InitCoinEntryViewData();
		}
		
		foreach (UIButton buyButton in m_coinIAPBuyButtons) {
			EventDelegate.Add(buyButton.onClick, HandleBuyButtonClicked);
		}
		
		Unibiller.onPurchaseCompleteEvent += OnPurchaseCompleteEvent;
	}
	
	private void OnEnable() {
		if (m_tutorialShop != null && !m_tutorialShop.IsComplete) {
			MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_tutorialShop);
		}
	}
	
	private void OnDisable() {
		// Disabling resets the shop to the first currency view, so it reopens there.
		SwitchView(m_currencyViews[0]);
	}
	
	private void OnDestroy() {
		foreach (UIButton view in m_currencyViewButtons) {
			EventDelegate.Remove(view.onClick, HandleCurrencyViewButtonClicked);
		}
		
		foreach (UIButton buyButton in m_coinIAPBuyButtons) {
			EventDelegate.Remove(buyButton.onClick, HandleBuyButtonClicked);
		}
		
		Unibiller.onPurchaseCompleteEvent -= OnPurchaseCompleteEvent;
	}
	#endregion
	
	#region HANDLER
	private void HandleCurrencyViewButtonClicked() {
		// The clicked button's index in m_currencyViewButtons selects the view at the same index.
		SwitchView(m_currencyViews[Array.IndexOf<UIButton>(m_currencyViewButtons, UIButton.current)]);
	}
	
	private void SwitchView(GameObject viewToSwitchTo) {
		// viewToSwitchTo must be in m_currencyViews; otherwise IndexOf returns -1 and the button
		// lookup on the next line throws IndexOutOfRangeException.
		int indexOfViewToSwitchTo = Array.IndexOf<GameObject>(m_currencyViews, viewToSwitchTo);
		UIButton currentButton = m_currencyViewButtons[indexOfViewToSwitchTo];
		// Only the chosen view is activated and only its nav button gets the selected colour. The
		// gradient moves to the chosen button's x and z and keeps its own y.
		for (int i = 0; i < m_currencyViews.Length; i++) {
			if (m_currencyViews[i] != null) {
				NGUITools.SetActiveSelf(m_currencyViews[i], i == indexOfViewToSwitchTo);
			}
			
			if (m_currencyViewButtons[i] != null) {
				m_currencyViewButtons[i].defaultColor = (i == indexOfViewToSwitchTo) ? m_selectedNavButtonColor : m_deselectedNavButtonColor;
			}
			
			if(i == indexOfViewToSwitchTo && currentButton != null) {
				m_SelecteViewGradientTrans.transform.localPosition = new Vector3(currentButton.transform.localPosition.x,
				                                                     m_SelecteViewGradientTrans.transform.localPosition.y,
				                                                     currentButton.transform.localPosition.z);
			}
		}
	}
	
	private void HandleBuyButtonClicked() {
		// UIButton.current is captured now because the popup callback runs after the click has
		// finished.
		var buyButtonClicked = UIButton.current;
		
		GenericPopUpView.Show("Are you sure you want to purchase this?", false, delegate(bool acceptButtonClicked) {
			if (acceptButtonClicked) {
				StartCoroutine(SetStatusLabel(true, "Contacting store"));
				// The buy button at index i buys the bundle of the entry view at index i.
				StartCoroutine(BuyCoins(m_coinIAPEntryViews[Array.IndexOf<UIButton>(m_coinIAPBuyButtons, buyButtonClicked)].BundleID));
			}
		});
	}
	
	public IEnumerator BuyCoins(string bundleID, Action<bool> taskSuccessful = null) {
		var buyCoinsParams = new Dictionary<string, object> {
			{"bundle", bundleID},
		};
		
		// The task is polled once per frame until it faults, is cancelled or completes.
		var t = ParseCloud.CallFunctionAsync<Team>("game_BuyCoins", buyCoinsParams);
		while (!t.IsFaulted && !t.IsCanceled && !t.IsCompleted) yield return null;
		
		if (t.IsFaulted || t.IsCanceled) {
			print("Parse: Failed to buy coins");
			
			StartCoroutine(SetStatusLabel(false, "Purchased Failed", 2f));
		}
		else {
			print("Parse: Successfully bought coins");
			
			// Coins awarded is the server's new total minus the local total, read before the local
			// total is overwritten: 1,500 returned with 1,000 held shows 500. A difference of 0
			// formats as an empty string under "#,##".
			int coinsAwarded  = t.Result.Get<int>("coins") - TeamManager.ActiveTeam.Coins;
			
			TeamManager.ActiveTeam.Diamonds = t.Result.Get<int>("diamonds");
			TeamManager.ActiveTeam.Coins = t.Result.Get<int>("coins");
			
			StartCoroutine(SetStatusLabel(false, "Purchase Successful : " + coinsAwarded.ToString("#,##") + " coins", 2f));
		}
		
		
		// The callback gets true only when the task neither faulted nor was cancelled. It runs as
		// soon as the label coroutine starts, not after it finishes.
		if (taskSuccessful != null) taskSuccessful(!t.IsFaulted && !t.IsCanceled);
	}
	
	/// <summary>
	/// The text is set at once; the rest waits for delayTime. Enabled blocks input, raises the mask
	/// to 0.8 and shows the label; disabled restores input, clears the mask and hides the label.
	/// </summary>
	private IEnumerator SetStatusLabel(bool isEnabled, string text, float delayTime = 0f) {
		m_statusLabel.text = text;
		
		yield return new WaitForSeconds(delayTime);
		
		MonoSingleton<MainMenuManager>.Instance.ToggleInput(!isEnabled);
		BackgroundMask.MaskToAmount(isEnabled ? 0.8f: 0f, 0.5f, false);
	
		NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, isEnabled);
	}
	#endregion
	
	
	void InitCoinEntryViewData() {
		
		var transactionData = ConfigData.GetConfigData<object>("transaction", new object());
		// The config value is serialised back to JSON and parsed again to get a JSONObject.
		JSONObject coinInfo = JSONObject.Parse(EveryplayMiniJSON.Json.Serialize(transactionData));
		
		if (coinInfo.ContainsKey("items")) {
			var coinIAPData = new Dictionary<string, CoinIAPData>();
			foreach (KeyValuePair<string, JSONValue> bundleMap in coinInfo["items"].Obj) {
				string bundleID = bundleMap.Key;
				
				// Only item keys containing "Coins" become coin bundles. Price comes from
				// price.diamonds and the award from data.coins.
				if (bundleID.Contains("Coins")) {
					string title = bundleMap.Value["name"].Str;
					int diamondPrice = System.Convert.ToInt32(bundleMap.Value["price"].Obj.GetNumber("diamonds"));
					int coinsAwarded = System.Convert.ToInt32(bundleMap.Value["data"].Obj.GetNumber("coins"));
					
					coinIAPData.Add(bundleID, new CoinIAPData(
						bundleID, 
						title,
						"Get " + coinsAwarded.ToString("#,##") + " coins!",
						coinsAwarded,
						diamondPrice
						));
				}
			}
			
			// An entry view whose BundleID has no matching config item is left as it was.
			for (int coinIAPEntryIndex = 0; coinIAPEntryIndex < m_coinIAPEntryViews.Length; coinIAPEntryIndex++) {
				if (coinIAPData.ContainsKey(m_coinIAPEntryViews[coinIAPEntryIndex].BundleID)) {
					m_coinIAPEntryViews[coinIAPEntryIndex].Init(coinIAPData[m_coinIAPEntryViews[coinIAPEntryIndex].BundleID]);
				}
			}
		}
	}
	
	/// <summary>
	/// Every Unibiller completion blocks input behind the status label and forwards the item. The
	/// production flag is true only in the Live database environment.
	/// </summary>
	private void OnPurchaseCompleteEvent(PurchaseEvent purchaseEvent) {
		StartCoroutine(SetStatusLabel(true, "Contacting store"));
		StartCoroutine(ProcessPurchase(
			purchaseEvent.PurchasedItem,
			(
				MonoSingleton<ParseManager>.Instance.CurrentDatabaseEnvironment == ParseManager.DatabaseEnvironment.Live
			)
		));
	}
	
	public IEnumerator ProcessPurchase(PurchasableItem purchasedItem, bool isProduction, Action<bool> taskSuccessful = null) {
		string functionToCall = "game_MakePurchase";
		
		var localPurchasedParams = new Dictionary<string, object> {
			{"vendor", (Application.platform == RuntimePlatform.IPhonePlayer) ? "apple" : "google"},
			{"receipt", purchasedItem.receipt},
			{"production", isProduction},
		};
		
		var t = ParseCloud.CallFunctionAsync<Dictionary<string, object>>(functionToCall, localPurchasedParams);
		
		while (!t.IsFaulted && !t.IsCanceled && !t.IsCompleted) yield return null;
		
		if (t.IsFaulted || t.IsCanceled) {
			Debug.LogError("Parse: Failed to process purchase");
			
			StartCoroutine(SetStatusLabel(false, "Purchased Failed", 2f));
		}
		else {
			print("Parse: Successfully processed purchase");
			
			// Diamonds awarded is the server total minus the local total, read before the local
			// value is overwritten.
			int diamondsAwarded = System.Convert.ToInt32(t.Result["diamonds"]) - TeamManager.ActiveTeam.Diamonds;
			
			TeamManager.ActiveTeam.Diamonds = System.Convert.ToInt32(t.Result["diamonds"]);
			
			StartCoroutine(SetStatusLabel(false, "Purchase Successful : " + diamondsAwarded.ToString("#,##") + " diamonds", 2f));
		}
	}
}
