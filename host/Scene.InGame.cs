// The play screen: board, keyboard, the board manager and the level complete sequence, with their prefabs.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		/// <summary>
		/// The always-active object that carries the board manager component; it is set by
		/// BuildInGameScreen. Inside Scene the plain name BoardManager binds to this property, so
		/// the component type is written global::BoardManager.
		/// </summary>
		public GameObject BoardManager { get; private set; }
		/// <summary>
		/// Set by BuildInGameScreen to the root built by BuildLevelComplete.
		/// </summary>
		public GameObject LevelComplete { get; private set; }

		// The keyboard comes before the board, so "tap A" finds a key before a square holding A.
		private void BuildInGameScreen(GameObject screen)
		{
			GameObject fader = Obj("ForegroundFader", screen);
			Sprite(fader, "Fade", 1080f, 1920f);
			// The keyboard sits at y -650 and the board display at y 200 on the same screen. The
			// keyboard is kept in a local so the board manager below can be given it.
			InputKeyboard keyboard = BuildKeyboard(Obj("Keyboard", screen, new Vector3(0f, -650f, 0f)));
			GameObject display = Obj("BoardDisplay", screen, new Vector3(0f, 200f, 0f));
			// The InGameScreen component is kept so the level complete sequence can be handed a
			// reference to it.
			global::InGameScreen inGame = screen.Add<global::InGameScreen>(("m_foregroundFader", fader));
			CoinButton(screen);
			BuildHintButton(screen);

			// Scene singletons sit on objects that are always active.
			BoardManager = Obj("BoardManager");
			// The loaded board prefab is built here, together with its tile prefab. m_displayNode
			// is the BoardDisplay transform made above, and m_keyboard ties the built keyboard to
			// the board manager.
			BoardManager.Add<global::BoardManager>(("m_loadedBoardPrefab", LoadedBoardPrefab()), ("m_displayNode", display.transform), ("m_keyboard", keyboard));
			LevelComplete = Obj("LevelComplete");
			// This must come after the InGameScreen component is added, because the sequence
			// controller is given that component.
			BuildLevelComplete(LevelComplete, inGame);
		}

		// The word's keys in two rows under its description; a placeholder while no word is selected.
		private static InputKeyboard BuildKeyboard(GameObject go)
		{
			// The placeholder is wired as m_inactiveHierarchy and Keys as m_activeHieararchy. The
			// 1000 by 300 background is what shows while no word is selected.
			GameObject placeholder = Obj("Placeholder", go);
			Sprite(placeholder, "Background", 1000f, 300f);
			GameObject keys = Obj("Keys", go);
			tk2dTextMesh description = Text(Obj("Description", keys, new Vector3(0f, 200f, 0f)), "Text");
			GameObject letters = Obj("Letters", keys);
			// The cell is 120 by 140, the same size as KeyPrefab's key button and sprites, so each
			// letter fills one cell.
			FixedLayout layout = letters.Add<FixedLayout>(("m_cellDimensions", new Vector2(120f, 140f)), ("m_cellPadding", new Vector2(10f, 10f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_verticalAlignment", FixedLayout.VerticalAlignment.Middle), ("m_ignoreBounds", true));
			return go.Add<InputKeyboard>(("m_letterPrefab", KeyPrefab()), ("m_letterHierarchy", letters.transform), ("m_activeHieararchy", keys),
				("m_fixedLayout", layout), ("m_descriptionText", description), ("m_singleWord", "keyboard_single_word"),
				("m_multipleWords", "keyboard_multiple_words"), ("m_inactiveHierarchy", placeholder));
		}

		// A key: tappable with its letter while active, a greyed letter once used.
		private static GameObject KeyPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("InputLetter");
				GameObject active = Obj("Active", root);
				tk2dUIItem key = Button(active, "Key", 120f, 140f);
				Sprite(key.gameObject, "Background", 120f, 140f);
				tk2dTextMesh letter = Text(key.gameObject, "Letter");
				GameObject used = Obj("Used", root, false);
				Sprite(used, "Greyed", 120f, 140f);
				tk2dTextMesh greyed = Text(used, "Letter");
				// Both the active and the greyed text meshes go into m_textMeshes, so one letter
				// fills both states of the key.
				root.Add<InputLetter>(("m_uiItem", key), ("m_textMeshes", new[] { letter, greyed }), ("m_activatedHierarchy", active), ("m_deactivatedHierarchy", used));
				return root;
			});
		}

		// The board: its picture, and the tiles LoadedBoard lays out in a 1000-unit square.
		private static GameObject LoadedBoardPrefab()
		{
			// TilePrefab is called outside the lambda, so one tile prefab object is made per
			// LoadedBoardPrefab call and captured by it.
			GameObject tile = TilePrefab();
			return Prefab(() =>
			{
				GameObject root = Obj("LoadedBoard");
				GameObject boardRoot = Obj("BoardRoot", root);
				MeshRenderer picture = Obj("Picture", boardRoot).Add<MeshRenderer>(("sharedMaterial", new Material { name = "BoardPicture" }),
					("localBounds", new Bounds(Vector3.zero, new Vector3(1000f, 1000f, 0f))));
				GameObject tiles = Obj("Tiles", boardRoot);
				// Scaling Tiles by 1000 turns local offsets on the children into board units. For
				// example, a tile at local x 0.5 lands 500 units from the Tiles origin, inside the
				// 1000 by 1000 picture bounds.
				tiles.transform.localScale = Vector3.one * 1000f;
				// m_tileOriginalSize gets the same TileSize that sizes the tile's sprites and
				// square button.
				root.Add<LoadedBoard>(("m_tilePrefab", tile), ("m_tileOriginalSize", TileSize), ("m_rootNode", tiles.transform), ("m_renderer", picture),
					("m_completeBetweenLettersDelay", 0.05f), ("m_boardRoot", boardRoot));
				return root;
			});
		}

		/// <summary>
		/// This is shared by the tile sprites, the tile's press area and the board's
		/// m_tileOriginalSize. Changing it resizes all of them together.
		/// </summary>
		private const float TileSize = 100f;

		// A square: backgrounds for empty / filled, each plain or selected, the comma, the next-to-type
		// marker, its letter, and the clips it plays on fill, hint and a right word.
		private static GameObject TilePrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("Tile");
				// A single Animation component holds all four clips below. BoardTile is given both
				// the component and each clip.
				Animation animation = root.Add<Animation>();
				AnimationClip fill = Clip(animation, "TileFill", 0.2f);
				AnimationClip hint = Clip(animation, "TileHint", 0.3f);
				AnimationClip correct = Clip(animation, "TileCorrect", 0.3f);
				AnimationClip correctInstant = Clip(animation, "TileCorrectInstant", 0.05f);
				GameObject main = Obj("Main", root);
				GameObject empty = Sprite(main, "Empty", TileSize, TileSize).gameObject;
				GameObject emptySelected = Sprite(main, "EmptySelected", TileSize, TileSize).gameObject;
				GameObject full = Sprite(main, "Full", TileSize, TileSize).gameObject;
				GameObject fullSelected = Sprite(main, "FullSelected", TileSize, TileSize).gameObject;
				// Only Empty stays active, so a fresh tile shows the plain empty background.
				// BoardTile is given all four background objects.
				emptySelected.SetActive(false);
				full.SetActive(false);
				fullSelected.SetActive(false);
				GameObject comma = Obj("Comma", main, false);
				GameObject next = Obj("NextToEnter", main, false);
				// The next-to-type marker is a thin strip, TileSize wide and 10 units high.
				Sprite(next, "Marker", TileSize, 10f);
				tk2dUIItem square = Button(main, "Square", TileSize, TileSize);
				tk2dTextMesh letter = Text(square.gameObject, "Letter");
				root.Add<BoardTile>(("m_textMesh", letter), ("m_mainHierarchy", main), ("m_backgroundEmpty", empty), ("m_backgroundEmptySelected", emptySelected),
					("m_backgroundFull", full), ("m_backgroundFullSelected", fullSelected), ("m_comma", comma), ("m_tilePressItem", square),
					("m_nextToEnterHierarchy", next), ("m_fillAnimation", animation), ("m_fillAnimationClip", fill), ("m_hintAnimationClip", hint),
					("m_correctAnimationClip", correct), ("m_correctAnimationClipInstant", correctInstant));
				return root;
			});
		}

		/// <summary>
		/// Makes an empty clip with only a name and a length, with no curves added. It registers
		/// the clip on the Animation under that same name and returns it, so it can also be stored
		/// in a component field.
		/// </summary>
		private static AnimationClip Clip(Animation animation, string name, float length)
		{
			// The clip's name and the name it is registered under are the same string.
			AnimationClip clip = new AnimationClip { name = name, length = length };
			animation.AddClip(clip, name);
			return clip;
		}

		// The level complete overlay: the pack's pictures with the stamp and a congratulation, the
		// pack's progress dots, and the pack reward that flies to the coins.
		private void BuildLevelComplete(GameObject go, global::InGameScreen inGame)
		{
			// Everything the sequence shows is under this overlay, which is handed to the sequence
			// controller as m_activateHierarchy.
			GameObject overlay = Obj("Overlay", go, false);
			Sprite(overlay, "Background", 1080f, 1920f);

			GameObject pictures = Obj("Pictures", overlay, new Vector3(0f, 300f, 0f));
			Animation pictureAnimation = pictures.Add<Animation>();
			// Scale and Move are nested levels. The animation controller gets both transforms, so
			// scaling and moving apply at separate levels above the picture layout.
			GameObject scale = Obj("Scale", pictures);
			GameObject move = Obj("Move", scale);
			GameObject layout = Obj("PictureLayout", move);
			FixedLayout pictureLayout = layout.Add<FixedLayout>(("m_numberOfColumns", 3), ("m_cellDimensions", new Vector2(600f, 600f)), ("m_cellPadding", new Vector2(40f, 0f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_verticalAlignment", FixedLayout.VerticalAlignment.Middle), ("m_ignoreBounds", true));
			// The array length of 3 matches the layout's three columns, one picture per cell. The
			// same array becomes m_packPictures.
			MeshRenderer[] packPictures = new MeshRenderer[3];
			for (int i = 0; i < packPictures.Length; i++)
			{
				GameObject picture = Obj("Picture" + (i + 1), layout);
				packPictures[i] = picture.Add<MeshRenderer>(("sharedMaterial", new Material { name = "PackPicture" }), ("localBounds", new Bounds(Vector3.zero, new Vector3(600f, 600f, 0f))));
				picture.Add<AnimateDetailAlpha>();
			}
			// This runs after all three pictures exist, so the layout places them as soon as they
			// are built.
			pictureLayout.RepositionChildren();
			GameObject tick = Obj("Tick", pictures);
			Sprite(tick, "Stamp", 300f, 300f);
			GameObject text = Obj("Text", pictures, new Vector3(0f, -400f, 0f));
			text.Add<CongratulationWords>(("m_textMesh", Text(text, "Congratulation")),
				("m_congratulationNamedText", new[] { "congratulation_1", "congratulation_2", "congratulation_3", "congratulation_4" }));
			GameObject packComplete = Obj("PackComplete", pictures, new Vector3(0f, 400f, 0f));
			Text(packComplete, "Label", "PACK COMPLETE");
			// Every clip is added to pictureAnimation. There is a fade-in, a stamp and a scroll
			// clip for each of the first, middle and last level of a pack, plus scale-up, fade-out
			// and pack-complete fade-out clips.
			pictures.Add<PackPictureAnimationController>(("m_animation", pictureAnimation),
				("m_fadeInLevelCompleteScreenFirstLevelInPackClip", Clip(pictureAnimation, "FadeInFirst", 0.5f)),
				("m_fadeInLevelCompleteScreenMiddleLevelInPackClip", Clip(pictureAnimation, "FadeInMiddle", 0.5f)),
				("m_fadeInLevelCompleteScreenLastLevelInPackClip", Clip(pictureAnimation, "FadeInLast", 0.5f)),
				("m_scaleAndStampFirstLevelInPackClip", Clip(pictureAnimation, "StampFirst", 0.5f)),
				("m_scaleAndStampMiddleLevelInPackClip", Clip(pictureAnimation, "StampMiddle", 0.5f)),
				("m_scaleAndStampLastLevelInPackClip", Clip(pictureAnimation, "StampLast", 0.5f)),
				("m_completeFirstLevelInPackClip", Clip(pictureAnimation, "ScrollFirst", 0.5f)),
				("m_completeMiddleLevelInPackClip", Clip(pictureAnimation, "ScrollMiddle", 0.5f)),
				("m_completeLastLevelInPackClip", Clip(pictureAnimation, "ScrollLast", 0.5f)),
				("m_scaleUpMiddleImageClip", Clip(pictureAnimation, "ScaleUpMiddle", 0.3f)),
				("m_scaleUpLastImageClip", Clip(pictureAnimation, "ScaleUpLast", 0.3f)),
				("m_genericFadeOutAll", Clip(pictureAnimation, "FadeOutAll", 0.3f)),
				("m_packCompleteFadeOut", Clip(pictureAnimation, "PackCompleteFadeOut", 0.5f)),
				("m_moveTransform", move.transform), ("m_scaleTransform", scale.transform), ("m_tickHierarchy", tick), ("m_textHierarchy", text),
				("m_packCompleteHierarchy", packComplete), ("m_pictureFixedLayout", pictureLayout), ("m_packPictures", packPictures));

			GameObject progress = Obj("Progress", overlay, new Vector3(0f, -300f, 0f));
			Animation progressAnimation = progress.Add<Animation>();
			GameObject start = Obj("StripStart", progress);
			GameObject strip = Obj("Strip", progress);
			tk2dTextMesh category = Text(Obj("Category", strip, new Vector3(0f, 150f, 0f)), "Text");
			tk2dTextMesh packNumber = Text(Obj("PackNumber", strip, new Vector3(0f, 80f, 0f)), "Text");
			GameObject dots = Obj("Dots", strip);
			// Dot cells are 80 units wide with 20 units of padding. The level dots are 60 units
			// and the reward chest is 80, so each fits in a cell.
			FixedLayout dotLayout = dots.Add<FixedLayout>(("m_cellDimensions", new Vector2(80f, 80f)), ("m_cellPadding", new Vector2(20f, 0f)),
				("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_verticalAlignment", FixedLayout.VerticalAlignment.Middle), ("m_ignoreBounds", true));
			GameObject marker = Obj("Marker", strip);
			Sprite(marker, "Ring", 100f, 100f);
			// The tween curve runs straight from (0, 0) to (1, 1), a linear ramp over
			// m_animateTime of 0.5 seconds.
			progress.Add<PackProgressAnimationController>(("m_activeHierarchy", strip), ("m_initialPosition", start.transform), ("m_animation", progressAnimation),
				("m_animateInClip", Clip(progressAnimation, "ProgressIn", 0.3f)), ("m_animateOutClip", Clip(progressAnimation, "ProgressOut", 0.3f)),
				("m_levelIndicator", LevelDotPrefab()), ("m_rewardIndicator", RewardDotPrefab()), ("m_dotFixedLayout", dotLayout),
				("m_playerProgressIndicatorTransform", marker.transform), ("m_tweenCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f))),
				("m_animateTime", 0.5f), ("m_packNamedTextKey", "pack_progress"), ("m_packCategoryTextMesh", category), ("m_packNumberTextMesh", packNumber));

			GameObject reward = Obj("Reward", overlay, new Vector3(0f, -600f, 0f));
			GameObject rewardStart = Obj("RewardStart", reward);
			// Reward sits at y -600 in the overlay, so this target lands at (400, 900) in overlay
			// space. That is next to the (380, 880) that CoinButton uses in a screen header.
			GameObject rewardTarget = Obj("RewardTarget", reward, new Vector3(400f, 1500f, 0f));
			GameObject rewardText = Obj("RewardText", reward);
			reward.Add<PackCompleteRewardController>(("m_moveTransform", rewardText.transform), ("m_initialPosition", rewardStart.transform),
				("m_targetPosition", rewardTarget.transform), ("m_rewardTextMesh", Text(rewardText, "Text")), ("m_startDelay", 0.3f), ("m_endDelay", 0.3f),
				("m_animateTime", 0.6f), ("m_animationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f))));

			// The GetComponent calls find the three controllers added above, so this line has to
			// stay after those Add calls.
			go.Add<LevelCompleteSequenceController>(("m_gameOverPopup", MessagePopupPrefab("GameOverPopup", "EVERY PUZZLE SOLVED")), ("m_activateHierarchy", overlay),
				("m_packPictureAnimatior", pictures.GetComponent<PackPictureAnimationController>()), ("m_packProgressAnimatior", progress.GetComponent<PackProgressAnimationController>()),
				("m_packRewardController", reward.GetComponent<PackCompleteRewardController>()), ("m_inGameScreen", inGame),
				("m_sequenceBeginDelay", 0.5f), ("m_nextLevelDelay", 0.3f), ("m_delayBeforeScrolling", 0.5f));
		}

		// A level's dot: filled once the level is done.
		private static GameObject LevelDotPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("LevelDot");
				GameObject done = Sprite(root, "Done", 60f, 60f).gameObject;
				GameObject todo = Sprite(root, "Todo", 60f, 60f).gameObject;
				root.Add<LevelIndicatorControl>(("m_activeHierarchy", done), ("m_inactiveHierarchy", todo));
				return root;
			});
		}

		// The pack's closing dot, where the reward waits.
		private static GameObject RewardDotPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("RewardDot");
				Sprite(root, "Chest", 80f, 80f);
				return root;
			});
		}

		// A popup with a message and a button that closes it.
		public static GameObject MessagePopupPrefab(string name, string message)
		{
			// Passes an action that does nothing, so no extra objects are made.
			return MessagePopupPrefab(name, message, root => { });
		}

		// The same, with more made under its root.
		public static GameObject MessagePopupPrefab(string name, string message, System.Action<GameObject> more)
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj(name);
				Sprite(root, "Background", 900f, 600f);
				Text(root, "Message", message);
				tk2dUIItem close = Button(root, "CloseButton", 300f, 120f);
				Text(close.gameObject, "Label", "OK");
				root.Add<UIPopUp>();
				// UIPopUp is added before "DismissPopup" is wired to the close button on root. The
				// other popups in these files follow the same order.
				OnClick(close, root, "DismissPopup");
				// This runs last, so anything it makes comes after the background, message, close
				// button and UIPopUp on the same root.
				more(root);
				return root;
			});
		}
	}
}
