/*
 * Buys and applies a hint. OnEnable reads the base coin cost from the commerce product's first
 * price, else from the DEFAULT_HINT_COST configuration value, else uses 10. Update shows the
 * current cost, which is discounted while a daily-gift offer is active. A click checks the
 * player's hard currency and purchases the matching product. If that succeeds and the board
 * accepts the hint, it predicts the local currency drop and plays a sound; with too little
 * currency the currency popup opens instead.
 */
using UnityEngine;
using ZalviZo;

public class HintButton : MonoBehaviour {
	
	[SerializeField] private tk2dUIItem m_uiItem;
	[SerializeField] private tk2dTextMesh[] m_costLabels;
	[SerializeField] private tk2dTextMesh[] m_oldCostLabels;
	[SerializeField] private GameObject m_defaultCostHierarchy;
	[SerializeField] private GameObject m_offerCostHierarchy;
	[SerializeField] private string m_hintProductId;
	[SerializeField] private int m_fallbackCost;
	
	private int m_cost;
	private int m_discountCost;
	
	private int m_lastDisplayed;
	
	private void Start () {
	
		m_uiItem.OnClick += UseHint;
		
	}
	
	private void OnEnable () {
	
		var product = Spitfire.CommerceMethods.GetProductWithName(m_hintProductId);
	
	if(product != null && product.prices != null && product.prices.Count > 0) {

            var price = product.prices[0];
		
			m_cost = (int)price.amount;
		} else {
			if(Singleton<AppConfiguration>.Instance.ContainsConfigurationValue("DEFAULT_HINT_COST")) {
				
				m_cost = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("DEFAULT_HINT_COST").Value;
				
			} else {

				m_cost = 10;

			}
		}
	}

	private int GetCost () {
	
		// An active offer scales the base cost and switches the labels to the offer layout. For
		// example, a cost of 10 with multiplier 0.5 gives 5, and the int cast truncates any
		// fraction.
		DailyGiftManager.ActiveOfferDetails activeOffer = Singleton<DailyGiftManager>.Instance.IsHintCoinLowerActive();
	
		if(activeOffer != null) {
		
			SetOfferHierarchyActive(true);
			
			return (int)((float)m_cost * activeOffer.m_multiplier);
		
		} else {
	
			SetOfferHierarchyActive(false);
			
			return m_cost;
		
		}
	
	}
	
	private void SetOfferHierarchyActive (bool active) {
	
		// When activeInHierarchy equals active, the default layout is in the wrong state, so it is
		// set to the opposite of the offer layout.
		if(m_defaultCostHierarchy.activeInHierarchy == active) {
			m_defaultCostHierarchy.SetActive(!active);
		}
		
		if(m_offerCostHierarchy.activeInHierarchy != active) {
			m_offerCostHierarchy.SetActive(active);
		}
	
	}
	
	private string GetProductId () {
	
		string id = m_hintProductId;
		
		var activeOffer = Singleton<DailyGiftManager>.Instance.IsHintCoinLowerActive();
		
		if(activeOffer != null) {
		
			id = activeOffer.m_productId;
		
		}
		
		return id;
	
	}
	
	private void Update () {
	
		int cost = GetCost();
	
		// Labels are rewritten only when the displayed cost changes; the old-cost labels show the
		// undiscounted base.
		if(m_lastDisplayed != cost) {
			
			m_lastDisplayed = cost;
			
			for(int i = 0; i < m_costLabels.Length; ++i) {
				m_costLabels[i].text = cost.ToString();
			}
			
			for(int i = 0; i < m_oldCostLabels.Length; ++i) {
				m_oldCostLabels[i].text = m_cost.ToString();
			}
		
		}
	
	}
	
	private void UseHint () {
	
		int cost = GetCost();
	
		if(Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetHardCurrency() >= cost) {
			// During an offer, the offer's own product id is purchased instead of the standard
			// one.
			TorroVel.CommerceProduct product = Spitfire.CommerceMethods.GetProductWithName(GetProductId());
	
		// A hint is bought only for a selected word, the one it fills.
		if(product != null && Singleton<BoardManager>.Instance.GetLoadedBoard().HasSelectedWord()) {
				
				Spitfire.CommerceMethods.PurchaseProduct(product, "1", (bool success) => {
			
					if(success && Singleton<BoardManager>.Instance.UseHint()) {
						Singleton<SaveDataManager>.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(-GetCost(), null);
						
						WingroveAudio.WingroveRoot.Instance.PostEvent("Hint");
					}
				});
		}
		} else {
		
			Singleton<CurrencyManager>.Instance.ShowHardCurrencyPopup();
		
		}	
	}	
}
