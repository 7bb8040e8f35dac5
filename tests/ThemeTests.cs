using System;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// The themes (issue 12): the shop lists and previews themes, sells them for coins or all at once through the store.
public class ThemeTests : GameTest
{
	// The backend account these tests spent from is not left to other tests.
	public override void Dispose()
	{
		Server.StandInServer.Reset();
		base.Dispose();
	}

	// A fresh install: a new backend account with the starting coins.
	private void Install()
	{
		Server.StandInServer.Reset();
		Restart();
	}

	// The store plugin starts afresh with the app; the game is ready once signed in to the backend, with
	// the product catalogue and the coin wallet.
	private void Restart()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
		WaitFor(Spitfire.CommerceMethods.CoinWalletAvailable);
	}

	// The backend answers over loopback HTTP, which idle frames do not wait for.
	private static void WaitFor(Func<bool> condition)
	{
		for (int i = 0; i < 500 && !condition(); i++)
		{
			Thread.Sleep(10);
			EngineLoop.Frame();
		}
		Assert.True(condition());
	}

	private static void Tap(tk2dUIItem item)
	{
		item.SimulateClick();
		EngineLoop.RunUntilIdle();
	}

	private static void OpenShop()
	{
		Shell.Tap("ThemesButton");
		EngineLoop.RunUntilIdle();
	}

	private static void CloseShop()
	{
		Shell.Tap("CloseButton");
		EngineLoop.RunUntilIdle();
	}

	private static ThemePreviewDisplay Tile(string theme)
	{
		return UnityEngine.Object.FindObjectsOfType<ThemePreviewDisplay>().Single(d => Fields.Get<UnlockableTheme>(d, "m_theme")?.name == theme);
	}

	private static void Preview(string theme) => Tap(Fields.Get<tk2dUIItem>(Tile(theme), "m_activateButton"));

	private static void Buy(string theme) => Tap(Fields.Get<tk2dUIItem>(Tile(theme), "m_buyButton"));

	private static string Current => ThemeManager.Instance.GetCurrentTheme()?.name;

	private static bool Unlocked(string theme) => Save.IsThemeUnlocked(theme);

	private static string[] Labels => Shell.Reachable().Select(Shell.Label).ToArray();

	private static Renderer Element(string name) => GameObject.Find(name).GetComponent<Renderer>();

	[Fact]
	public void TheShopListsTheDefaultLookAndEachThemeAndAPreviewReskinsEveryThemedElement()
	{
		Install();
		Material background = Element("ThemedBackground").sharedMaterial;
		Assert.False(Element("ThemedPattern").enabled);
		Assert.Contains("ThemesButton [WALLPAPERS | NEW]", Labels);

		OpenShop();
		// Default first and active; the themes locked with their cost, new until previewed.
		Assert.Equal(new[] { "Theme [IN USE]", "Theme [NEW]", "BuyButton [75 | BUY]", "Theme [NEW]", "BuyButton [150 | BUY]", "Theme [NEW]", "BuyButton [200 | BUY]" },
			Labels.Where(l => l.StartsWith("Theme [") || l.StartsWith("BuyButton")).ToArray());
		Assert.Contains("ThemesButton [WALLPAPERS]", Labels);

		Preview("Ocean");
		Assert.Equal("Ocean", Current);
		Assert.False(Unlocked("Ocean"));
		Assert.NotSame(background, Element("ThemedBackground").sharedMaterial);
		Assert.NotNull(Element("ThemedBackground").sharedMaterial.mainTexture);
		Assert.Equal(0.55f, Element("ThemedHeader").sharedMaterial.GetFloat("_HueShift"));
		Assert.True(Element("ThemedPattern").enabled);
		Assert.Equal("Theme [IN USE]", Shell.Label(Fields.Get<tk2dUIItem>(Tile("Ocean"), "m_activateButton")));

		// A theme without a pattern hides it; the default look brings back the scene's own materials.
		Preview("Sunset");
		Assert.False(Element("ThemedPattern").enabled);
		Preview(null);
		Assert.Null(Current);
		Assert.Same(background, Element("ThemedBackground").sharedMaterial);
		Assert.False(Element("ThemedPattern").enabled);
	}

	[Fact]
	public void BuyingWithEnoughCoinsUnlocksTakesTheCoinsAndTheChoiceIsKeptAcrossARestart()
	{
		Install();
		Assert.Equal(100, Save.GetHardCurrency());
		OpenShop();
		Preview("Ocean");

		Buy("Ocean");
		Assert.True(Unlocked("Ocean"));
		Assert.Equal(25, Save.GetHardCurrency());
		Assert.Equal("Ocean", Current);
		Assert.DoesNotContain("BuyButton [75 | BUY]", Labels);
		WaitFor(() => Server.StandInServer.Received().Exists(r => r.Key.Contains("commerce/purchase") && r.Value.Contains("theme_1")));

		CloseShop();
		Assert.Equal("Ocean", Current);
		Assert.Equal("Ocean", Save.GetSelectedTheme());

		Restart();
		Assert.Equal("Ocean", Current);
		Assert.Equal(0.55f, Element("ThemedHeader").sharedMaterial.GetFloat("_HueShift"));
		Assert.Equal(25, Save.GetHardCurrency());
	}

	[Fact]
	public void BuyingWithTooFewCoinsOpensTheCoinShopAndUnlocksNothing()
	{
		Install();
		OpenShop();

		Buy("Forest");
		Assert.NotNull(Shell.OpenPopup().GetComponentInChildren<HardCurrencyPopup>());
		Assert.False(Unlocked("Forest"));
		Assert.Equal(100, Save.GetHardCurrency());
		Assert.DoesNotContain(Server.StandInServer.Received(), r => r.Key.Contains("commerce/purchase"));
	}

	[Fact]
	public void ClosingTheShopOnALockedPreviewGoesBackToTheLastUnlockedTheme()
	{
		Install();
		OpenShop();
		Buy("Ocean");
		CloseShop();

		OpenShop();
		Preview("Sunset");
		Assert.Equal("Sunset", Current);
		CloseShop();
		Assert.Equal("Ocean", Current);
		Assert.Equal("Ocean", Save.GetSelectedTheme());
		Assert.Equal(0.55f, Element("ThemedHeader").sharedMaterial.GetFloat("_HueShift"));

		// An unlocked choice is kept: the default look.
		OpenShop();
		Preview(null);
		CloseShop();
		Assert.Null(Current);
		Assert.Null(Save.GetSelectedTheme());
	}

	[Fact]
	public void UnlockAllBuysThroughTheStoreAndUnlocksEveryThemeOnlyWhenPaid()
	{
		Install();
		OpenShop();
		tk2dUIItem unlockAll = GameObject.Find("UnlockAllButton").GetComponent<tk2dUIItem>();

		Tap(unlockAll);
		Assert.Contains(GoogleIAB.Told, t => t.StartsWith("purchase word_all_wallpapers") && t.EndsWith("failed: User canceled"));
		Assert.False(Save.AreAllThemesUnlocked());
		Assert.False(Unlocked("Ocean"));
		Assert.Contains("BuyButton [75 | BUY]", Labels);

		GoogleIAB.TestPayNextPurchase();
		Tap(unlockAll);
		Assert.True(Save.AreAllThemesUnlocked());
		Assert.True(new[] { "Ocean", "Forest", "Sunset" }.All(Unlocked));
		Assert.DoesNotContain(Labels, l => l.StartsWith("BuyButton") || l.StartsWith("UnlockAllButton"));
		Assert.Equal(100, Save.GetHardCurrency());

		Restart();
		Assert.True(Save.AreAllThemesUnlocked());
	}
}
