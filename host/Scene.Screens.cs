// The screens under UIScreenManager, the status bar and the loading screen.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The splash stays up until SystemLoader has loaded every system, then the start screen shows.
		private void BuildLoadingScreen(GameObject go)
		{
			GameObject splash = Obj("Splash", go);
			Sprite(splash, "SplashImage", 1080f, 1920f);
			go.Add<LoadingScreen>(("m_splashScreenFade", splash), ("m_nextScreen", StartScreen));
		}

		// The status bar's back button; whichever screen is showing handles it. The device back key taps it.
		private void BuildStatusBar(GameObject go)
		{
			go.Add<global::StatusBar>();
			tk2dUIItem back = Button(go, "BackButton", 120f, 120f);
			back.gameObject.Add<BackButton>(("m_backButton", back));
			back.gameObject.Add<AndroidBackButtonShortcut>();
		}

		private void BuildStartScreen(GameObject screen)
		{
			Sprite(screen, "Logo", 800f, 400f);
			tk2dUIItem play = Button(screen, "PlayButton", 500f, 160f);
			Text(play.gameObject, "Label", "PLAY");
			play.gameObject.Add<NavigateToScreenButton>(("m_screen", CategorySelectScreen.GetComponent<UIScreen>()), ("m_uiItem", play));
			CoinButton(screen);
			GameObject version = Obj("Version", screen, new Vector3(0f, -900f, 0f));
			version.Add<DisplayVersionNumber>(("m_textMesh", Text(version, "Text")));
			BuildStartScreenSettings(screen);
			BuildSocialButtons(screen);
		}

		// The scrolling list of categories with their pack buttons. Back leaves the category selection
		// (PackSelectBackButton) and then goes to the start screen (BackButtonScreenChange, listening after it).
		private void BuildCategorySelectScreen(GameObject screen)
		{
			GameObject scroll = Obj("ScrollArea", screen);
			GameObject content = Obj("Content", scroll);
			tk2dUIScrollableArea area = scroll.Add<tk2dUIScrollableArea>(("contentContainer", content), ("VisibleAreaLength", 1500f));
			GameObject groups = Obj("Groups", content);
			groups.Add<FixedLayout>(("m_numberOfColumns", 1), ("m_cellDimensions", new Vector2(1000f, 700f)), ("m_cellPadding", new Vector2(0f, 40f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre));
			CoinButton(screen);
			screen.Add<CategoryGroupSpawner>(("m_groupTransform", groups.transform), ("m_categoryGroupPrefab", CategoryHeaderPrefab()), ("m_scrollArea", area));
			screen.Add<PackSelectBackButton>();
			screen.Add<BackButtonScreenChange>(("m_toScreen", StartScreen.GetComponent<UIScreen>()));
		}

		// The level grid of the selected pack.
		private void BuildLevelSelectScreen(GameObject screen)
		{
			GameObject header = Obj("Header", screen, new Vector3(0f, 800f, 0f));
			tk2dSprite headerBackground = Sprite(header, "Background", 1080f, 240f);
			tk2dTextMesh title = Text(header, "Title");
			tk2dTextMesh subTitle = Text(header, "SubTitle");
			CoinButton(screen);
			GameObject solved = Obj("SolvedIndicator", screen, new Vector3(0f, 600f, 0f));
			Text(solved, "Label", "PACK COMPLETE");
			GameObject grid = Obj("Grid", screen);
			grid.Add<FixedLayout>(("m_numberOfColumns", 3), ("m_cellDimensions", new Vector2(300f, 300f)), ("m_cellPadding", new Vector2(30f, 30f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_ignoreBounds", true));
			LevelSelectSpawner spawner = screen.Add<LevelSelectSpawner>(("m_groupTransform", grid.transform), ("m_levelSelectPrefab", LevelTilePrefab()),
				("m_recolorSprites", new tk2dBaseSprite[] { headerBackground }), ("m_headerText", title), ("m_subHeaderText", subTitle),
				("m_subHeaderFormat", "level_select_pack"), ("m_numColumns", 3), ("m_numRows", 4));
			screen.Add<global::LevelSelectScreen>(("m_solvedIndicator", solved), ("m_levelSelection", spawner));
			screen.Add<LevelSelectBackButton>();
		}
	}
}
