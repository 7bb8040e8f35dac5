// The themes: the shop button and panel on the start screen, the preview tile, unlock-all, and the themed elements.
using UnityEngine;

namespace Host
{
	public partial class Scene
	{
		// The built-in theme collection in src/Resources.
		public const string ThemesAsset = "Themes/BuiltInThemes";

		public GameObject ThemeShop { get; private set; }

		// After the systems: with too few coins the theme manager opens the currency manager's coin shop.
		private void BuildThemes()
		{
			ThemeManager themes = Systems.GetComponentInChildren<ThemeManager>();
			themes.Set("m_hardCurrencyPopup", Fields.Get<GameObject>(Systems.GetComponentInChildren<CurrencyManager>(), "m_hardCurrencyPopup"));

			// The screens share one background material, as they would share a sprite collection.
			Material background = new Material { name = "Background" };
			foreach (GameObject screen in new[] { StartScreen, CategorySelectScreen, LevelSelectScreen, InGameScreen })
			{
				ThemedQuad(screen, "ThemedBackground", background, 1080f, 1920f, ThemeUISettings.ThemeElementType.BackgroundFull);
			}
			// The pattern shows only in a theme that has one.
			ThemedQuad(StartScreen, "ThemedPattern", new Material { name = "Pattern" }, 1080f, 1920f, ThemeUISettings.ThemeElementType.DottedPatternOverlay,
				("m_hideIfNotInTheme", true), ("m_showIfNoTheme", false));
			ThemedQuad(StatusBar, "ThemedHeader", new Material { name = "Header" }, 1080f, 160f, ThemeUISettings.ThemeElementType.HeaderFooter);

			BuildThemeShop(StartScreen);
		}

		private static void ThemedQuad(GameObject parent, string name, Material material, float width, float height, ThemeUISettings.ThemeElementType type,
			params (string field, object value)[] fields)
		{
			GameObject go = Obj(name, parent);
			go.Add<MeshRenderer>(("sharedMaterial", material), ("localBounds", new Bounds(Vector3.zero, new Vector3(width, height, 0f))));
			ThemedElement element = go.Add<ThemedElement>(("m_elementType", type));
			foreach ((string field, object value) in fields)
			{
				element.Set(field, value);
			}
		}

		// The wallpapers button toggles the shop panel; the panel's close button toggles it back.
		private void BuildThemeShop(GameObject screen)
		{
			GameObject buttonRoot = Obj("ThemeShopButton", screen, new Vector3(0f, -400f, 0f));
			tk2dUIItem open = Button(buttonRoot, "ThemesButton", 500f, 140f);
			Text(open.gameObject, "Label", "WALLPAPERS");
			GameObject toaster = Obj("Toaster", open.gameObject);
			Text(toaster, "Label", "NEW");

			ThemeShop = Obj("ThemeShop", screen, false);
			Sprite(ThemeShop, "Background", 1080f, 1700f);
			Text(ThemeShop, "Title", "WALLPAPERS");
			tk2dUIItem close = Button(ThemeShop, "CloseButton", 200f, 120f);
			Text(close.gameObject, "Label", "CLOSE");
			ThemeShopButton shopButton = buttonRoot.Add<ThemeShopButton>(("m_themeShopToggle", ThemeShop), ("m_uiItems", new[] { open, close }), ("m_toaster", toaster));

			GameObject scroll = Obj("ScrollArea", ThemeShop, new Vector3(0f, 500f, 0f));
			tk2dUIItem scrollBackground = Button(scroll, "ScrollBackground", 1080f, 1300f);
			GameObject content = Obj("Content", scroll);
			tk2dUIScrollableArea area = scroll.Add<tk2dUIScrollableArea>(("contentContainer", content), ("backgroundUIItem", scrollBackground), ("VisibleAreaLength", 1300f));
			GameObject grid = Obj("Grid", content);
			FixedLayout layout = grid.Add<FixedLayout>(("m_numberOfColumns", 2), ("m_cellDimensions", new Vector2(480f, 640f)), ("m_cellPadding", new Vector2(40f, 40f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_ignoreBounds", true));
			GameObject loading = Obj("LoadingIcon", ThemeShop, false);
			Sprite(loading, "Spinner", 120f, 120f);
			ThemeListDisplay list = ThemeShop.Add<ThemeListDisplay>(("m_layoutGrid", layout), ("m_themePreviewDisplayPrefab", ThemePreviewPrefab()),
				("m_scrollableArea", area), ("m_shopButton", shopButton), ("m_loadingIcon", loading));

			// Unlock all, through the store, shown while some theme is locked and the store offers it.
			GameObject unlockAll = Obj("UnlockAll", ThemeShop, new Vector3(0f, -750f, 0f));
			GameObject offer = Obj("Offer", unlockAll);
			tk2dUIItem buy = Button(offer, "UnlockAllButton", 600f, 140f);
			Text(buy.gameObject, "Label", "UNLOCK ALL");
			GameObject regular = Obj("Regular", buy.gameObject);
			GameObject sale = Obj("Sale", buy.gameObject);
			ShowOfferPrice price = buy.gameObject.Add<ShowOfferPrice>(("m_regularHierarchy", regular), ("m_onOfferHierarchy", sale),
				("m_regularPrice", Text(regular, "Price")), ("m_oldPrice", Text(sale, "OldPrice")), ("m_newPrice", Text(sale, "NewPrice")));
			unlockAll.Add<UnlockAllThemesDisplay>(("m_unlockAllThemesHierarchy", offer), ("m_buttonItem", buy), ("m_themeListDisplay", list),
				("m_offerPriceDisplay", price), ("m_originalIAPReference", "word_all_wallpapers"));
		}

		// A theme in the shop: its picture, tapped to preview; "IN USE" when current, "NEW" until previewed;
		// while locked, the buy button with its coin cost.
		private static GameObject ThemePreviewPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("ThemePreview");
				MeshRenderer picture = Obj("Picture", root).Add<MeshRenderer>(("sharedMaterial", new Material { name = "ThemePreview" }),
					("localBounds", new Bounds(Vector3.zero, new Vector3(440f, 560f, 0f))));
				tk2dUIItem activate = Button(root, "Theme", 480f, 640f);
				GameObject active = Obj("Active", activate.gameObject);
				Text(active, "Label", "IN USE");
				GameObject notActive = Obj("NotActive", activate.gameObject);
				GameObject newBanner = Obj("NewBanner", activate.gameObject);
				Text(newBanner, "Label", "NEW");
				GameObject unlocked = Obj("Unlocked", root);
				Sprite(unlocked, "Tick", 80f, 80f);
				GameObject locked = Obj("Locked", root, new Vector3(0f, -260f, 0f));
				tk2dUIItem buy = Button(locked, "BuyButton", 300f, 100f);
				tk2dTextMesh cost = Text(buy.gameObject, "Cost");
				Text(buy.gameObject, "Label", "BUY");
				root.Add<ThemePreviewDisplay>(("m_previewIcon", picture), ("m_unlockedHierarchy", unlocked), ("m_lockedHierarchy", locked),
					("m_coinCostText", cost), ("m_activeHierarchy", active), ("m_notActiveHierarchy", notActive), ("m_activateButton", activate),
					("m_buyButton", buy), ("m_newBannerHierarchy", newBanner));
				return root;
			});
		}
	}
}
