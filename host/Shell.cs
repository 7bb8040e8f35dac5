// The host's commands: what is on screen, taps, the back key, debug-menu buttons, waiting, pausing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Shell
	{
		// Runs one command line, then frames until the game is idle; false for "quit".
		public static bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "show":
					Console.Write(Show());
					return true;
				case "tap":
					Tap(arg);
					break;
				case "solve":
					Solve();
					break;
				case "back":
					EngineLoop.PressBack();
					break;
				case "gui":
					EngineLoop.PressGui(arg);
					break;
				case "wait":
					Wait(float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "pause":
					EngineLoop.Pause(true);
					break;
				case "resume":
					EngineLoop.Pause(false);
					break;
				case "age":
					Scene.AgeSave(double.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "publish":
					Parse.ParseServer.PublishAssets();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("commands: show, tap N|NAME|X,Y, solve, back, gui LABEL, wait SECONDS, age HOURS, pause, resume, publish, quit");
					return true;
			}
			Settle();
			return true;
		}

		public static void Settle()
		{
			if (!EngineLoop.RunUntilIdle())
			{
				Console.WriteLine("(the game is still busy after 10 s of game time)");
			}
		}

		// Frames for that much game time, kept in step with real time so that network answers and the
		// clock the game reads move on with it.
		public static void Wait(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (float start = Time.time; Time.time < start + seconds;)
			{
				EngineLoop.Frame();
				int ahead = (int)((Time.time - start) * 1000f - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
		}

		// The active screen, the open popup, the visible texts and the items a tap would reach.
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			ZalviZo.UIScreenManager screens = ZalviZo.UIScreenManager.Instance;
			GameObject popup = OpenPopup();
			sb.AppendLine("screen: " + (screens != null && screens.ActiveScreen != null ? screens.ActiveScreen.name : "(none)"));
			sb.AppendLine("popup: " + (popup != null ? Name(popup) : "(none)"));
			ShowBoard(sb);
			sb.AppendLine("texts:");
			foreach (GameObject root in Roots())
			{
				foreach (tk2dTextMesh text in root.GetComponentsInChildren<tk2dTextMesh>())
				{
					if (!string.IsNullOrEmpty(text.text) && Above<BoardTile>(text.gameObject) == null)
					{
						sb.AppendLine("  " + text.text.Replace("\n", " / "));
					}
				}
			}
			sb.AppendLine("items:");
			List<tk2dUIItem> items = Reachable();
			for (int i = 0; i < items.Count; i++)
			{
				sb.AppendLine("  " + (i + 1) + ". " + Label(items[i]));
			}
			foreach (string drawn in EngineLoop.GuiDrawn)
			{
				sb.AppendLine("gui: " + drawn);
			}
			return sb.ToString();
		}

		// The loaded board row by row: a locked letter in capitals, a typed one in small letters, _ for an
		// empty square, # for no square; * marks the squares of the selected word.
		private static void ShowBoard(StringBuilder sb)
		{
			LoadedBoard board = BoardManager.Instance != null ? BoardManager.Instance.GetLoadedBoard() : null;
			if (board == null || !board.gameObject.activeInHierarchy)
			{
				return;
			}
			BoardTile[,] tiles = Fields.Get<BoardTile[,]>(board, "m_gridTiles");
			sb.AppendLine("board:");
			for (int y = 0; y < tiles.GetLength(1); y++)
			{
				StringBuilder row = new StringBuilder("  ");
				for (int x = 0; x < tiles.GetLength(0); x++)
				{
					BoardTile tile = tiles[x, y];
					char c = tile == null ? '#' : tile.GetState() == BoardTile.BoardTileState.Unfilled ? '_'
						: tile.GetState() == BoardTile.BoardTileState.FilledLocked ? char.ToUpper(tile.GetFilledLetter()) : char.ToLower(tile.GetFilledLetter());
					row.Append(c).Append(tile != null && Fields.Get<bool>(tile, "m_isHighlighted") ? '*' : ' ');
				}
				sb.AppendLine(row.ToString().TrimEnd());
			}
		}

		// Types the selected word: for each empty square in turn, taps a key with the letter the board
		// checks that square against (BoardTile.GetLetter).
		public static void Solve()
		{
			LoadedBoard board = BoardManager.Instance.GetLoadedBoard();
			BoardTemplate.Word word = board != null ? Fields.Get<BoardTemplate.Word>(board, "m_selectedWord") : null;
			if (word == null)
			{
				Console.WriteLine("no word selected");
				return;
			}
			List<char> letters = new List<char>();
			board.ForEachLetterInWord(word, tile =>
			{
				if (tile.GetState() == BoardTile.BoardTileState.Unfilled)
				{
					letters.Add(tile.GetLetter());
				}
				return true;
			});
			foreach (char letter in letters)
			{
				tk2dUIItem key = Reachable().Find(i => Above<InputLetter>(i.gameObject) is InputLetter l && l.IsActivated() && l.GetCharacter() == letter);
				Console.WriteLine("tap " + (key != null ? Label(key) : "(no key " + letter + ")"));
				key?.SimulateClick();
			}
		}

		// Taps item N of the list "show" prints, the first whose name or text is NAME, or the board's square X,Y.
		public static void Tap(string which)
		{
			List<tk2dUIItem> items = Reachable();
			tk2dUIItem item = int.TryParse(which, out int n) ? (n >= 1 && n <= items.Count ? items[n - 1] : null)
				: items.Find(i => string.Equals(Name(i.gameObject), which, StringComparison.OrdinalIgnoreCase))
				  ?? items.Find(i => Texts(i.gameObject).Any(t => string.Equals(t, which, StringComparison.OrdinalIgnoreCase)))
				  ?? items.Find(i => Square(i) == which);
			if (item == null)
			{
				Console.WriteLine("no item " + which + " to tap");
				return;
			}
			Console.WriteLine("tap " + Label(item));
			try
			{
				item.SimulateClick();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		// Active items a tap reaches, in scene order: the item, its collider and the UI camera that sees its
		// layer are enabled.
		public static List<tk2dUIItem> Reachable()
		{
			return Roots().SelectMany(r => r.GetComponentsInChildren<tk2dUIItem>()).Where(i =>
			{
				Collider collider = i.GetComponent<Collider>();
				tk2dCamera camera = tk2dCamera.CameraForLayer(i.gameObject.layer);
				return i.enabled && collider != null && collider.enabled && camera != null && camera.GetComponent<tk2dUICamera>().enabled;
			}).ToList();
		}

		// The top popup: the last active child of the popup manager.
		public static GameObject OpenPopup()
		{
			ZalviZo.UIPopupManager manager = ZalviZo.UIPopupManager.Instance;
			if (manager == null)
			{
				return null;
			}
			GameObject top = null;
			foreach (Transform child in manager.transform)
			{
				if (child.gameObject.activeSelf)
				{
					top = child.gameObject;
				}
			}
			return top;
		}

		// The active objects without a parent, in the order they were made.
		private static IEnumerable<GameObject> Roots()
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
		}

		private static string Name(GameObject go)
		{
			return go.name.Replace("(Clone)", "");
		}

		private static List<string> Texts(GameObject go)
		{
			return go.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToList();
		}

		public static string Label(tk2dUIItem item)
		{
			List<string> texts = Texts(item.gameObject);
			string square = Square(item);
			return Name(item.gameObject) + (square != null ? " " + square : "") + (texts.Count > 0 ? " [" + string.Join(" | ", texts) + "]" : "");
		}

		// "X,Y" for a board square's item.
		private static string Square(tk2dUIItem item)
		{
			BoardTile tile = Above<BoardTile>(item.gameObject);
			return tile != null ? tile.GetGridReference().m_x + "," + tile.GetGridReference().m_y : null;
		}

		// The first T on the object or above it.
		private static T Above<T>(GameObject go) where T : Component
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
