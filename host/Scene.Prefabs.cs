// The prefabs the screens spawn: category header, pack button, level tile.
using UnityEngine;

namespace Host
{
	public partial class Scene
	{
		// A category: title, lock, and a row of pack buttons.
		private static GameObject CategoryHeaderPrefab()
		{
			// The pack button prefab is made before the header's callback so that one instance can
			// be handed to the header view as its board group prefab.
			GameObject packButton = PackButtonPrefab();
			return Prefab(() =>
			{
				GameObject root = Obj("CategoryHeader");
				tk2dSprite background = Sprite(root, "Background", 1000f, 700f);
				tk2dTextMesh title = Text(root, "Title");
				GameObject locked = Obj("Locked", root);
				Sprite(locked, "LockIcon", 100f, 100f);
				GameObject unlocked = Obj("Unlocked", root);
				// Packs sits 100 units below the header's origin. Its layout has three 300-wide
				// cells, 900 of the background's 1000 width before padding.
				GameObject packs = Obj("Packs", root, new Vector3(0f, -100f, 0f));
				packs.Add<FixedLayout>(("m_numberOfColumns", 3), ("m_cellDimensions", new Vector2(300f, 300f)), ("m_cellPadding", new Vector2(30f, 30f)),
					("m_horizontalAlignment", FixedLayout.HorizontalAlignment.Centre), ("m_ignoreBounds", true));
				// The pack button prefab and the packs transform are passed together, so whatever
				// the view spawns from that prefab can be placed under the three-column layout.
				// Unlocked is left empty here; the view only toggles it against Locked.
				root.Add<CategoryGroupHeaderView>(("m_lockedHierarchy", locked), ("m_unlockedHierarchy", unlocked), ("m_textMesh", new[] { title }),
					("m_backgroundSprites", new tk2dBaseSprite[] { background }), ("m_groupTransform", packs.transform), ("m_boardGroupPrefab", packButton));
				return root;
			});
		}

		// A pack: its number, and while unlocked the tappable button with "x / y" or the complete tick.
		private static GameObject PackButtonPrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("PackButton");
				Sprite(root, "Background", 300f, 300f);
				GameObject locked = Obj("Locked", root);
				// The pack number is made twice, once under Locked and once on the button. Both go
				// into m_numberText, so the number shows in either state.
				tk2dTextMesh lockedNumber = Text(locked, "Number");
				Sprite(locked, "LockIcon", 100f, 100f);
				GameObject unlocked = Obj("Unlocked", root);
				tk2dUIItem button = Button(unlocked, "Pack", 300f, 300f);
				tk2dTextMesh number = Text(button.gameObject, "Number");
				GameObject incomplete = Obj("Incomplete", button.gameObject);
				tk2dTextMesh progress = Text(incomplete, "Progress");
				GameObject complete = Obj("Complete", button.gameObject);
				Sprite(complete, "Tick", 100f, 100f);
				// The completion format takes two arguments. For example, 4 solved of 12 formats
				// as "4 / 12", while Complete holds only the tick sprite.
				root.Add<BoardGroupButton>(("m_uiItem", button), ("m_lockedHierachy", locked), ("m_unlockedHierachy", unlocked),
					("m_completionStatusText", progress), ("m_incompleteHierarchy", incomplete), ("m_completeHierarchy", complete),
					("m_numberText", new[] { number, lockedNumber }), ("m_textFormat", "pack_number"), ("m_completionTextFormat", "{0} / {1}"));
				return root;
			});
		}

		// A level: its picture, and a lock, a tappable button or the solved mark.
		private static GameObject LevelTilePrefab()
		{
			return Prefab(() =>
			{
				GameObject root = Obj("LevelTile");
				// The picture gets its own new material and 280×280 bounds. That is 20 smaller
				// than the 300×300 button and the level grid's 300×300 cells.
				MeshRenderer picture = Obj("Picture", root).Add<MeshRenderer>(("sharedMaterial", new Material { name = "LevelPicture" }),
					("localBounds", new Bounds(Vector3.zero, new Vector3(280f, 280f, 0f))));
				GameObject locked = Obj("Locked", root);
				Text(locked, "Label", "LOCKED");
				// The button hangs directly off root, beside Locked and Solved rather than inside
				// them. Hiding the lock plate or solved mark therefore never hides the button
				// through the hierarchy.
				tk2dUIItem button = Button(root, "Level", 300f, 300f);
				GameObject solved = Obj("Solved", root);
				Text(solved, "Label", "SOLVED");
				root.Add<BoardTemplateButton>(("m_uiItem", button), ("m_lockedPlate", locked), ("m_imageRenderer", picture), ("m_solvedHierarchy", solved));
				return root;
			});
		}
	}
}
