// The daily gift popup and the badges of a running gift offer, the event sale popups, and the hint button.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// Each coin button carries the badge of a running coin bonus.
		private void BuildGifts()
		{
			foreach (HardCurrencyButtonController coins in ScreenManager.GetComponentsInChildren<HardCurrencyButtonController>(true))
			{
				GiftBadge(coins.gameObject, DailyGiftManager.GiftRewardType.CoinBonusFromPurchase, new Vector3(0f, -100f, 0f));
			}
		}

		// The daily gift: the gift's description with a claim button, then the reveal of what it gave (coins, a
		// coin bonus on purchases or cheaper hints) and a close button.
		private static GameObject DailyGiftPopupPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("DailyGiftPopup");
				Sprite(root, "Background", 900f, 1200f);
				Text(root, "Title", "DAILY GIFT");
				tk2dTextMesh description = Text(Obj("Description", root, new Vector3(0f, 300f, 0f)), "Text");
				GameObject prompt = Obj("ClaimPrompt", root);
				tk2dUIItem claim = Button(prompt, "ClaimButton", 400f, 150f);
				Text(claim.gameObject, "Label", "CLAIM");
				GameObject reveal = Obj("ClaimReveal", root);
				GameObject coins = Obj("Coins", reveal);
				Sprite(coins, "CoinIcon", 120f, 120f);
				tk2dTextMesh coinsAmount = Text(coins, "Amount");
				GameObject coinBonus = Obj("CoinBonus", reveal);
				tk2dTextMesh coinBonusMultiplier = Text(coinBonus, "Multiplier");
				Text(coinBonus, "Label", "ON COIN PURCHASES");
				GameObject hintCost = Obj("ReducedHintCost", reveal);
				tk2dTextMesh hintCostMultiplier = Text(hintCost, "Multiplier");
				Text(hintCost, "Label", "ON HINTS");
				GameObject closeHierarchy = Obj("Close", root, new Vector3(0f, -450f, 0f));
				tk2dUIItem close = Button(closeHierarchy, "CloseButton", 300f, 120f);
				Text(close.gameObject, "Label", "OK");
				root.Add<UIPopUp>();
				root.Add<DailyGiftPopup>(("m_claimButton", claim), ("m_closeButton", close), ("m_closeButtonHierarchy", closeHierarchy),
					("m_claimPromptHierarchy", prompt), ("m_claimRevealHierarchy", reveal), ("m_coinsHierarchy", coins), ("m_coinsAmountText", coinsAmount),
					("m_extraCoinsBuyHierarchy", coinBonus), ("m_extraCoinsMultiplierText", coinBonusMultiplier), ("m_reducedHintCost", hintCost),
					("m_reducedHintCostMultiplierText", hintCostMultiplier), ("m_descriptionText", description));
				return root;
			});
		}

		// While a gift offer of that type runs: its multiplier and the time left.
		private static void GiftBadge(GameObject parent, DailyGiftManager.GiftRewardType type, Vector3 position)
		{
			GameObject badge = Obj(type + "Badge", parent, position);
			GameObject active = Obj("Active", badge);
			Sprite(active, "Ribbon", 200f, 80f);
			badge.Add<DailyGiftBadge>(("m_activeHierarchy", active), ("m_giftType", type),
				("m_coinMultiplierText", Text(active, "Multiplier")), ("m_timerText", Text(active, "Timer")));
		}

		// EventSaleManager's popups by a sale's popup index: 0 the Christmas wallpaper sale, 1 the coin pack sale,
		// 2 the wallpaper sale.
		private static GameObject[] SalePopupPrefabs()
		{
			return new[] { WallpaperSalePopupPrefab("ChristmasWallpaperSalePopup", "CHRISTMAS SALE"), OfferCoinPackPopupPrefab(),
				WallpaperSalePopupPrefab("WallpaperSalePopup", "WALLPAPER SALE") };
		}

		// A coin pack on sale: its coins, old and new price, the time left, a buy button and a close button.
		private static GameObject OfferCoinPackPopupPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("OfferCoinPackPopup");
				Sprite(root, "Background", 900f, 1200f);
				Text(root, "Title", "COIN SALE");
				tk2dTextMesh coins = Text(Obj("Coins", root, new Vector3(0f, 300f, 0f)), "Text");
				SalePrices(root);
				CountdownTimerDisplay countdown = SaleCountdown(root);
				tk2dUIItem buy = Button(root, "BuyButton", 400f, 150f);
				Text(buy.gameObject, "Label", "BUY");
				UIPopUp popup = root.Add<UIPopUp>();
				SaleCloseButton(root);
				root.Add<OfferCoinPackPopup>(("m_popup", popup), ("m_uiItem", buy), ("m_coinTextMesh", coins), ("m_timer", countdown),
					("m_namedTextString", "coins_amount"));
				return root;
			});
		}

		// All wallpapers on sale: old and new price, the time left and a buy button while the offer stands, and a
		// close button.
		private static GameObject WallpaperSalePopupPrefab(string name, string title)
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj(name);
				Sprite(root, "Background", 900f, 1200f);
				Text(root, "Title", title);
				Text(Obj("Offer", root, new Vector3(0f, 300f, 0f)), "Text", "UNLOCK ALL WALLPAPERS");
				GameObject offer = Obj("UnlockAll", root);
				SalePrices(offer);
				CountdownTimerDisplay countdown = SaleCountdown(offer);
				tk2dUIItem buy = Button(offer, "BuyButton", 400f, 150f);
				Text(buy.gameObject, "Label", "BUY");
				UIPopUp popup = root.Add<UIPopUp>();
				SaleCloseButton(root);
				root.Add<UnlockAllThemesDisplay>(("m_unlockAllThemesHierarchy", offer), ("m_popup", popup), ("m_buttonItem", buy),
					("m_countdownTimerDisplay", countdown), ("m_originalIAPReference", "word_all_wallpapers"));
				return root;
			});
		}

		private static void SalePrices(GameObject parent)
		{
			GameObject prices = Obj("Prices", parent, new Vector3(0f, 100f, 0f));
			prices.Add<CurrentOfferOldPriceNewPriceDisplay>(("m_oldPriceTextMesh", Text(prices, "OldPrice")), ("m_newPriceTextMesh", Text(prices, "NewPrice")));
		}

		private static CountdownTimerDisplay SaleCountdown(GameObject parent)
		{
			GameObject countdown = Obj("Countdown", parent, new Vector3(0f, -100f, 0f));
			GameObject timer = Obj("Timer", countdown);
			return countdown.Add<CountdownTimerDisplay>(("m_counterTextMesh", Text(timer, "Text")), ("m_enableHierarchy", timer));
		}

		private static void SaleCloseButton(GameObject root)
		{
			tk2dUIItem close = Button(root, "CloseButton", 120f, 120f);
			close.transform.localPosition = new Vector3(380f, 520f, 0f);
			Text(close.gameObject, "Label", "X");
			OnClick(close, root, "DismissPopup");
		}

		// The hint button: the hint's coin cost, or while a cheaper-hint gift runs the old cost and the offer cost
		// with the offer's badge.
		private static void BuildHintButton(GameObject screen)
		{
			tk2dUIItem button = Button(screen, "HintButton", 240f, 160f);
			button.transform.localPosition = new Vector3(400f, -300f, 0f);
			Sprite(button.gameObject, "Bulb", 100f, 100f);
			Text(button.gameObject, "Label", "HINT");
			GameObject regular = Obj("Cost", button.gameObject, new Vector3(0f, -60f, 0f));
			Sprite(regular, "CoinIcon", 40f, 40f);
			tk2dTextMesh cost = Text(regular, "Text");
			GameObject offer = Obj("OfferCost", button.gameObject, new Vector3(0f, -60f, 0f));
			tk2dTextMesh oldCost = Text(offer, "OldCost");
			tk2dTextMesh offerCost = Text(offer, "Text");
			button.gameObject.Add<HintButton>(("m_uiItem", button), ("m_costLabels", new[] { cost, offerCost }), ("m_oldCostLabels", new[] { oldCost }),
				("m_defaultCostHierarchy", regular), ("m_offerCostHierarchy", offer), ("m_hintProductId", "hint"), ("m_fallbackCost", 10));
			GiftBadge(button.gameObject, DailyGiftManager.GiftRewardType.HintCostLower, new Vector3(0f, 110f, 0f));
		}

		// Moves every time the save holds (first boot, last gift claim, last offers and events) that many hours
		// back, as if that much time had passed since; the save is written.
		public static void AgeSave(double hours)
		{
			SaveDataModel save = SaveDataManager.Instance.GetSaveDataModel();
			foreach (FieldInfo field in typeof(SaveDataModel).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				object value = field.GetValue(save);
				IEnumerable<SerializableDateTime> times = value is SerializableDateTime time ? new[] { time }
					: value is Dictionary<string, SerializableDateTime> dictionary ? dictionary.Values : new SerializableDateTime[0];
				foreach (SerializableDateTime t in times)
				{
					if (t.Date.HasValue && t.Date.Value > DateTime.MinValue.AddHours(hours))
					{
						t.Date = t.Date.Value.AddHours(-hours);
					}
				}
			}
			SaveDataManager.Instance.Save();
		}
	}
}
