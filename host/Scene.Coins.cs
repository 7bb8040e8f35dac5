// The coins: the coin button with its counter, the coin shop popup with its pack tiles, the overlay shown while
// the store handles a purchase, and the connection-error banner.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The coin button of a screen's header: the coin count, ramping when it changes; a tap opens the coin shop.
		public static GameObject CoinButton(GameObject parent)
		{
			tk2dUIItem button = Button(parent, "CoinButton", 260f, 120f);
			button.transform.localPosition = new Vector3(380f, 880f, 0f);
			Sprite(button.gameObject, "CoinIcon", 80f, 80f);
			HardCurrencyButtonController controller = button.gameObject.Add<HardCurrencyButtonController>(("m_uiItem", button));
			tk2dTextMesh count = Text(button.gameObject, "Count");
			count.gameObject.Add<SmartCounterDisplay>(("m_textMesh", count), ("m_format", "{0}"), ("m_delay", 0.3f), ("m_rampToTime", 1f), ("m_smartCounter", controller));
			return button.gameObject;
		}

		// The coin shop: a tile per coin pack under a one-column layout, and a close button (closing offers a video).
		private static GameObject HardCurrencyPopupPrefab()
		{
			GameObject pack = CoinPackPrefab();
			GameObject videoOffer = VideoOfferPopupPrefab();
			return PopupPrefab(() =>
			{
				GameObject root = Obj("HardCurrencyPopup");
				Sprite(root, "Background", 1000f, 1600f);
				Text(root, "Title", "GET COINS");
				tk2dUIItem close = Button(root, "CloseButton", 120f, 120f);
				close.transform.localPosition = new Vector3(420f, 720f, 0f);
				Text(close.gameObject, "Label", "X");
				GameObject spinner = Obj("LoadingSpinner", root);
				Sprite(spinner, "Spinner", 120f, 120f);
				GameObject packs = Obj("Packs", root);
				packs.Add<FixedLayout>(("m_numberOfColumns", 1), ("m_cellDimensions", new Vector2(900f, 300f)), ("m_cellPadding", new Vector2(0f, 40f)),
					("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_verticalAlignment", FixedLayout.VerticalAlignment.Middle));
				UIPopUp popup = root.Add<UIPopUp>();
				root.Add<HardCurrencyPopup>(("m_popup", popup), ("m_dismissButton", close), ("m_packPrefab", pack), ("m_packTransformParent", packs.transform),
					("m_loadingSpinHierarchy", spinner), ("m_popupToShowOnClose", videoOffer));
				return root;
			});
		}

		// A coin pack: the tappable tile with the coins it gives (the bonus amount while a coin bonus runs) and its
		// price (old and new while a sale runs), the sale countdown, and the best-value and popular banners.
		private static GameObject CoinPackPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("CoinPack");
				tk2dUIItem buy = Button(root, "Pack", 900f, 300f);
				tk2dSprite icon = Sprite(buy.gameObject, "Icon", 200f, 200f);
				GameObject standard = Obj("Coins", buy.gameObject);
				tk2dTextMesh coins = Text(standard, "Text");
				GameObject bonus = Obj("BonusCoins", buy.gameObject);
				tk2dTextMesh bonusCoins = Text(bonus, "Text");
				GameObject price = Obj("Price", buy.gameObject);
				GameObject regular = Obj("Regular", price);
				GameObject onOffer = Obj("OnOffer", price);
				ShowOfferPrice offerPrice = price.Add<ShowOfferPrice>(("m_regularHierarchy", regular), ("m_onOfferHierarchy", onOffer),
					("m_regularPrice", Text(regular, "Price")), ("m_oldPrice", Text(onOffer, "OldPrice")), ("m_newPrice", Text(onOffer, "NewPrice")));
				GameObject countdown = Obj("SaleCountdown", root);
				GameObject timer = Obj("Timer", countdown);
				CountdownTimerDisplay countdownDisplay = countdown.Add<CountdownTimerDisplay>(("m_counterTextMesh", Text(timer, "Text")), ("m_enableHierarchy", timer));
				GameObject bestValue = Obj("BestValueBanner", root);
				Text(bestValue, "Label", "BEST VALUE");
				GameObject popular = Obj("PopularBanner", root);
				Text(popular, "Label", "POPULAR");
				root.Add<HardCurrencyPack>(("m_uiItem", buy), ("m_sprite", icon), ("m_defaultDescriptionText", new[] { coins }), ("m_dailyGiftDescriptionText", bonusCoins),
					("m_defaultHierarchy", standard), ("m_dailyGiftHierarchy", bonus), ("m_bannerHierarchyValue", bestValue), ("m_bannerHierarchyPopular", popular),
					("m_offerPriceDisplay", offerPrice), ("m_offerCountdownDisplay", countdownDisplay));
				return root;
			});
		}

		// Shown by IAPOffers from the start of a purchase until the store has answered.
		private static GameObject PurchaseInProgressPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("PurchaseInProgress");
				Sprite(root, "Dimmer", 1080f, 1920f);
				Sprite(root, "Spinner", 120f, 120f);
				Text(root, "Label", "PLEASE WAIT");
				return root;
			});
		}

		// The banner the coin shop shows in its place when the store has not answered; it hides itself again.
		private static void BuildConnectionErrorBanner(GameObject go)
		{
			GameObject message = Obj("Message", go, new Vector3(0f, 700f, 0f));
			Sprite(message, "Background", 1080f, 160f);
			Text(message, "Text", "NO CONNECTION TO THE STORE. PLEASE TRY AGAIN LATER.");
			message.Add<DeactivateAfterDelay>(("m_delay", 3f));
			go.Add<ConnectionErrorMessageBanner>(("m_messageHierarchy", message));
		}
	}
}
