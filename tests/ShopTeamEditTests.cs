/*
 * Checks the shop, the team info editor, the kit setup screen and chained popups from the
 * MainMenu, comparing what the screen shows with what the Parse server store holds for the team.
 * StartWithNewTeam makes a team and starts on the MainMenu, ServerTeam reads that team's stored
 * row by object id, and Buy taps a bundle and answers its confirmation popup. Stored numbers come
 * back as long, which is why they are compared with 6000L and 50L, while the active team's
 * in-memory fields are compared as int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Unibill;
using UnityEngine;
using Xunit;

public class ShopTeamEditTests : GameTest {
	/// <summary>
	/// A new team (1,000 coins, 50 diamonds) logged in on the MainMenu.
	/// </summary>
	void StartWithNewTeam() {
		CreateTeam();
		Start();
		// One second lets the login and the MainMenu settle before any tap.
		Game.Do("wait 1");
	}

	static Dictionary<string, object> ServerTeam() {
		// Single fails the test if the store has no row, or more than one row, for the active
		// team's id.
		return ParseServerStore.Objects("Team").Single(t => (string)t["objectId"] == TeamManager.ActiveTeam.ObjectId);
	}

	void Buy(string bundle, string answer) {
		Game.Do("tap " + bundle + "BuyButton");
		// Every purchase first asks for confirmation, and answer is the name of the popup button
		// to tap.
		Assert.Contains("Message: Are you sure you want to purchase this?", Screen());
		Game.Do("tap " + answer);
	}

	[Fact]
	public void TheShopListsTheConfigBundlesAndSellsCoinsForDiamonds() {
		StartWithNewTeam();
		Game.Do("tap ShopButton");
		string screen = Screen();
		// Each shop row shows its bundle's price, title and description.
		Assert.Contains("SmallCoins/m_price: 10 Diamonds", screen);
		Assert.Contains("SmallCoins/m_description: Get 1,000 coins!", screen);
		Assert.Contains("MediumCoins/m_title: Bag of Coins", screen);
		Assert.Contains("LargeCoins/m_price: 80 Diamonds", screen);

		// Medium coins cost 45 diamonds here: 50 - 45 leaves 5 diamonds, and 1000 + 5000 gives
		// 6000 coins.
		Buy("MediumCoins", "AcceptButton");
		Assert.Contains("Status: Purchase Successful : 5,000 coins", Screen());
		Assert.Contains("Coins/Amount: 6000", Screen());
		Assert.Contains("Diamonds/Amount: 5", Screen());
		Assert.Equal(6000L, ServerTeam()["coins"]);
		Assert.Equal(5L, ServerTeam()["diamonds"]);
		// The status line clears after two seconds.
		Game.Do("wait 2");
		Assert.DoesNotContain("Status:", Screen());
	}

	[Fact]
	public void ABundleDearerThanTheDiamondsHeldFailsAndADeclinedOneIsNotBought() {
		StartWithNewTeam();
		Game.Do("tap ShopButton");
		// Large coins cost 80 diamonds, more than the 50 held, so the purchase fails.
		Buy("LargeCoins", "AcceptButton");
		Assert.Contains("Status: Purchased Failed", Screen());
		// Cancelling leaves both the local team and the stored row unchanged.
		Buy("SmallCoins", "CancelButton");
		Assert.Equal(1000, TeamManager.ActiveTeam.Coins);
		Assert.Equal(50, TeamManager.ActiveTeam.Diamonds);
		Assert.Equal(1000L, ServerTeam()["coins"]);
		Assert.Equal(50L, ServerTeam()["diamonds"]);
		// Exactly one failure line is logged, from the large bundle; the cancelled one logs
		// nothing.
		Assert.Single(Output.ToString().Split('\n'), line => line.StartsWith("Parse: Failed to buy coins"));
	}

	[Fact]
	public void AStorePurchaseIsSentForTheReceiptCheckWhichRefusesIt() {
		StartWithNewTeam();
		Game.Do("tap ShopButton");
		// A declined popup fades the background out; the receipt check dims it again.
		Buy("SmallCoins", "CancelButton");
		// This raises the store's purchase-complete event as if a purchase had finished, which the
		// game passes on for a receipt check.
		Unibiller.RaisePurchaseCompleteForTest(new PurchaseEvent(new PurchasableItem("receipt-1")));
		Game.Do("wait 1");
		Assert.True(Game.Find("BackgroundMask").GetComponent<UISprite>().enabled);
		// The opacity is compared to two decimal places.
		Assert.Equal(0.8f, BackgroundMask.Opacity, 2);
		Assert.Contains("Status: Purchased Failed", Screen());
		Assert.Contains("Parse: Failed to process purchase", Output.ToString());
		// The diamonds stay at 50, both locally and in the store, because the refused receipt adds
		// nothing.
		Assert.Equal(50, TeamManager.ActiveTeam.Diamonds);
		Assert.Equal(50L, ServerTeam()["diamonds"]);
	}

	[Fact]
	public void TheTeamInfoEditorSavesANewNameBadgeAndKitAndBakesTheKit() {
		StartWithNewTeam();
		KitAssigner kits = Game.Find("ActiveTeamModels").GetComponent<KitAssigner>();
		// The kit texture from before the edit is kept so it can be compared after the save.
		object kitBefore = SceneBuilder.Get(kits, "kitTexture");
		Game.Do("tap TeamEditButton");
		Assert.Contains("m_teamName: Rovers", Screen());
		// The name field's text is replaced with the new name.
		Game.Do("type m_teamName Real F.C.");
		// By the assertions below, one step right on the badge scroll gives badge_02, and the
		// colour slider at 0.6 gives cyan.
		Game.Do("tap m_rightScrollButton");
		Game.Do("slide m_colorSlider 0.6");
		Game.Do("tap KitTab");
		Game.Do("tap m_nextPatternButton");
		// By the assertions below, the kit slider at 0.45 gives a green shirt, and the next
		// pattern gives index 1.
		Game.Do("slide KitColorSlider 0.45");
		Game.Do("tap TeamSaveButton");

		Dictionary<string, object> team = ServerTeam();
		Dictionary<string, object> badge = (Dictionary<string, object>)team["badge"];
		Dictionary<string, object> kit = (Dictionary<string, object>)team["kit"];
		Assert.Equal("Real F.C.", team["name"]);
		Assert.Contains("TeamID/TeamName: Real F.C.", Screen());
		Assert.Equal("badge_02", badge["id"]);
		Assert.Equal(Color.cyan.ToString(), badge["color"]);
		Assert.Equal(1L, kit["patternIndex"]);
		Assert.Equal(Color.green.ToString(), kit["shirtColor"]);
		// A stored slider value may come back as any number type, so it is converted to double and
		// compared to two places.
		Assert.Equal(0.45, Convert.ToDouble(((List<object>)kit["colorSliderValues"])[0]), 2);
		// Baked again in the new colours.
		Assert.NotEqual(((Texture2D)kitBefore).GetPixels(), ((Texture2D)SceneBuilder.Get(kits, "kitTexture")).GetPixels());

		// On the kit screen saving is allowed, but an illegal name is not written.
		Game.Do("tap TeamEditButton");
		// AB is too short for the name rule, so the stored name stays Real F.C.
		Game.Do("type m_teamName AB");
		Game.Do("tap KitTab");
		Game.Do("tap TeamSaveButton");
		Assert.Equal("Real F.C.", ServerTeam()["name"]);
	}

	[Fact]
	public void TheTeamEditorsKitViewKeepsAReselectedSectionsColourAndItsModelWhenReopened() {
		StartWithNewTeam();
		Game.Do("tap TeamEditButton");
		Game.Do("tap KitTab");
		Game.Do("slide KitColorSlider 0.45");
		// Back from the first section stays on the shirt.
		Game.Do("tap PreviousSectionButton");
		// The slider still holds 0.45 after the back tap.
		Assert.Contains("KitColorSlider: 0.45", Screen());
		Game.Do("tap TeamSaveButton");
		Dictionary<string, object> kit = (Dictionary<string, object>)ServerTeam()["kit"];
		Assert.Equal(Color.green.ToString(), kit["shirtColor"]);
		// Only the first section's value moves and the other four stay at 0; each value is rounded
		// to two places before the comparison.
		Assert.Equal(new List<object> { 0.45, 0.0, 0.0, 0.0, 0.0 }, ((List<object>)kit["colorSliderValues"]).Select(v => (object)Math.Round(Convert.ToDouble(v), 2)).ToList());

		// Left on the kit view and opened again, the player model is shown again.
		Game.Do("tap TeamButton");
		Game.Do("tap TeamEditButton");
		Game.Do("wait 1");
		GameObject camera = Game.Find("UIRoot/TeamInfoEditor/KitScreen/KitPlayerPreview/PreviewCamera");
		Assert.NotNull(camera);
		// The single child under the preview camera is the player model.
		Assert.Equal(1, camera.transform.childCount);
	}

	[Fact]
	public void APopUpsAnswerCanShowAFollowUpPopUp() {
		StartWithNewTeam();
		// Accepting the first popup runs its callback, which shows the second popup.
		GenericPopUpView.Show("Replace the kit?", false, accepted => GenericPopUpView.Show("Kit replaced", true));
		Game.Do("tap AcceptButton");
		Assert.Contains("Message: Kit replaced", Screen());
		Game.Do("tap AcceptButton");
		// Once the second popup is accepted, no message line is left on screen.
		Assert.DoesNotContain("Message:", Screen());
	}

	[Fact]
	public void TheKitSetupScreensSectionsPatternArrowsColourPickerDiscardAndSaveWork() {
		StartWithNewTeam();
		KitAssigner kits = Game.Find("ActiveTeamModels").GetComponent<KitAssigner>();
		Game.Do("tap KitSetupButton");
		// The kit preview manager is read from a private field of the screen view, by name.
		KitPreviewManager preview = (KitPreviewManager)SceneBuilder.Get(Game.Find("KitSetupScreen").GetComponent<KitSetupScreenView>(), "m_kitPreviewManager");
		Game.Do("tap ShirtSectionButton");
		Assert.Contains("PatternRightButton", Screen());
		Assert.DoesNotContain("ShirtSectionButton", Screen());
		Assert.Equal(KitPreviewManager.KitSection.PrimaryShirtColor, preview.CurrentKitEditingSection);
		// Left gives no pattern, and from there two steps right reach PATTERN_2.
		Game.Do("tap PatternLeftButton");
		Assert.Equal(new[] { "PATTERN_NONE" }, preview.KitMat.shaderKeywords);
		Game.Do("tap PatternRightButton");
		Game.Do("tap PatternRightButton");
		Assert.Equal(new[] { "PATTERN_2" }, preview.KitMat.shaderKeywords);
		Game.Do("tap NumberColourButton");
		Assert.Equal(KitPreviewManager.KitSection.Number, preview.CurrentKitEditingSection);

		// The colour picker's hue bar: a third of the way round is green.
		ColourPickerView picker = Game.Find("ColourPicker").GetComponent<ColourPickerView>();
		Game.Do("slide HueBar 0.3333333");
		Assert.Equal(Color.green.ToString(), picker.Colour.ToString());
		// Halfway round the hue bar is cyan.
		Game.Do("slide HueBar 0.5");
		Assert.Equal(Color.cyan.ToString(), picker.Colour.ToString());

		// Discard returns to the section list without saving.
		Game.Do("tap KitDiscardButton");
		Assert.Contains("ShirtSectionButton", Screen());
		Assert.DoesNotContain("KitDiscardButton", Screen());

		object kitBefore = SceneBuilder.Get(kits, "kitTexture");
		Game.Do("tap SocksSectionButton");
		Assert.Equal(KitPreviewManager.KitSection.Socks, preview.CurrentKitEditingSection);
		// The socks have no pattern, so the pattern arrows are hidden.
		Assert.DoesNotContain("PatternRightButton", Screen());
		Game.Do("tap KitSaveButton");
		Assert.Contains("ShortsSectionButton", Screen());
		// The kits are refreshed, from the team's unchanged colours.
		Assert.NotSame(kitBefore, SceneBuilder.Get(kits, "kitTexture"));
		// The texture is a new object but has the same pixels, because no colour was saved.
		Assert.Equal(((Texture2D)kitBefore).GetPixels(), ((Texture2D)SceneBuilder.Get(kits, "kitTexture")).GetPixels());
	}
}
