// Analytics, install attribution, cross-promotion and the new-levels popup.
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The Adjust events the install milestones name; the purchase ones are IAPAttribution's.
		public const string FirstLaunchEvent = "first_launch";
		public const string FirstLevelCompleteEvent = "first_level_complete";
		public const string TenthLevelCompleteEvent = "tenth_level_complete";

		// The analytics and attribution systems; the cross-promotion popup for the CrossPromotionManager of
		// BuildSystems, the promoted game's tile on the start screen, and the popup GameState shows when new
		// levels arrive.
		private void BuildAnalytics(GameObject root)
		{
			Obj("AnalyticsInterface", root).Add<AnalyticsInterface>(("m_productionApiKey", "wordfill-amplitude"), ("m_developmentApiKey", "wordfill-amplitude-dev"));
			Obj("AttributionManager", root).Add<AttributionManager>(("m_appTokenAndroid", "wordfill-adjust"), ("m_enableFacebookAttribution", true), ("m_events", new List<AttributionEvent> {
				new AttributionEvent { Name = FirstLaunchEvent, EventCode_GooglePlay = "fl1st0" },
				new AttributionEvent { Name = FirstLevelCompleteEvent, FacebookAttributionEvent = true, EventCode_GooglePlay = "lv1cm0" },
				new AttributionEvent { Name = TenthLevelCompleteEvent, FacebookAttributionEvent = true, EventCode_GooglePlay = "lv10c0" },
				new AttributionEvent { Name = "first_purchase", EventCode_GooglePlay = "fp1st1" },
				new AttributionEvent { Name = "purchase", EventCode_GooglePlay = "pur4se" },
			}));
			Obj("WordFillAttribution", root).Add<WordFillAttribution>(("m_onFirstLaunchReference", FirstLaunchEvent),
				("m_onFirstLevelCompleteReference", FirstLevelCompleteEvent), ("m_onTenthLevelCompleteReference", TenthLevelCompleteEvent));

			root.GetComponentInChildren<CrossPromotionManager>().Set("m_crossPromoPopup", CrossPromoPopupPrefab());
			root.GetComponentInChildren<GameState>().Set("m_newLevelsPopup", MessagePopupPrefab("NewLevelsPopup", "NEW LEVELS HAVE ARRIVED!"));
			BuildCrossPromoTile(Obj("CrossPromoTile", StartScreen, new Vector3(0f, -500f, 0f)));
		}

		// The start screen's tile: the icon of the game promoted in the menu, a tap opens its store page.
		private static void BuildCrossPromoTile(GameObject go)
		{
			GameObject promoted = Obj("Promoted", go);
			MeshRenderer icon = Obj("Icon", promoted).Add<MeshRenderer>(("sharedMaterial", new Material { name = "CrossPromoIcon" }),
				("localBounds", new Bounds(Vector3.zero, new Vector3(200f, 200f, 0f))));
			tk2dUIItem press = Button(promoted, "MoreGames", 200f, 200f);
			Text(press.gameObject, "Label", "MORE GAMES");
			go.Add<DisplayCrossPromotedGame>(("m_activateHierarchy", promoted), ("m_typeToShow", DisplayCrossPromotedGame.TypeToShow.Menu),
				("m_iconRenderer", icon), ("m_pressItem", press));
		}

		// The interruption popup: the promoted game's banner and picture, a button to its store page, and close.
		private static GameObject CrossPromoPopupPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("CrossPromoPopup");
				Sprite(root, "Background", 900f, 1300f);
				GameObject promoted = Obj("Promoted", root);
				MeshRenderer banner = Obj("Banner", promoted, new Vector3(0f, 450f, 0f)).Add<MeshRenderer>(("sharedMaterial", new Material { name = "CrossPromoBanner" }),
					("localBounds", new Bounds(Vector3.zero, new Vector3(800f, 200f, 0f))));
				MeshRenderer large = Obj("Picture", promoted).Add<MeshRenderer>(("sharedMaterial", new Material { name = "CrossPromoLarge" }),
					("localBounds", new Bounds(Vector3.zero, new Vector3(700f, 600f, 0f))));
				tk2dUIItem press = Button(promoted, "GetIt", 500f, 160f);
				Text(press.gameObject, "Label", "PLAY FOR FREE");
				root.Add<DisplayCrossPromotedGame>(("m_activateHierarchy", promoted), ("m_typeToShow", DisplayCrossPromotedGame.TypeToShow.Popup),
					("m_largeRenderer", large), ("m_bannerRenderer", banner), ("m_pressItem", press));
				tk2dUIItem close = Button(root, "CloseButton", 300f, 120f);
				Text(close.gameObject, "Label", "CLOSE");
				root.Add<UIPopUp>();
				OnClick(close, root, "DismissPopup");
				return root;
			});
		}
	}
}
