/*
 * Builds three main menu screens under the MainMenuManager's parent and fills their serialized
 * fields by name through SceneBuilder.Set, so each string must match a field exactly or FindField
 * throws MissingFieldException. Join wraps each screen in a ScreenView and a side menu button, and
 * grows the manager's m_screens and m_mainMenuButtons arrays by one entry each time. Those arrays
 * must already be set when Build runs, since Append reads their Length. Colour gradients, the name
 * and badge picker, the pattern picker and the player preview come from SignUpScene and
 * SquadTransferScene builders.
 */
using UnityEngine;

/// <summary>
/// The MainMenu scene's shop (coin bundles bought with diamonds), the team info editor (name, badge
/// and kit) and the kit setup screen with its colour picker, each a main menu screen with its side
/// menu button.
/// </summary>
public static class ShopTeamEditScene {
	/// <summary>
	/// Entry i gets id i as its object name, its m_bundleID and its buy button's name prefix; the
	/// order here is the left-to-right order in the coins view.
	/// </summary>
	static readonly string[] CoinBundleIDs = { "SmallCoins", "MediumCoins", "LargeCoins" };
	/// <summary>
	/// The same array names the pattern sprites and becomes m_pattern_keywords, so sprite i and
	/// keyword i always match; PATTERN_NONE is last, at index 6.
	/// </summary>
	static readonly string[] PatternKeywords = {
		"PATTERN_1", "PATTERN_2", "PATTERN_3", "PATTERN_4", "PATTERN_5", "PATTERN_6", "PATTERN_NONE"
	};
	/// <summary>
	/// Channels are 0 to 255 values scaled to Unity's 0 to 1, for example 125 / 255 ≈ 0.49.
	/// </summary>
	static readonly Color SelectedButtonColor = new Color(125f / 255f, 117f / 255f, 21f / 255f);
	static readonly Color UnselectedButtonColor = new Color(68f / 255f, 63f / 255f, 11f / 255f);

	/// <summary>
	/// The screens are saved switched off; each joins the manager's screens and its button the side
	/// menu's buttons. The shop's tutorial shows on its first visit.
	/// </summary>
	public static void Build(MainMenuManager manager, Transform sideMenu, Transform tutorials) {
		// Screen views and screen contents are made siblings of the manager under this parent.
		Transform ui = manager.transform.parent;
		ShopView shop = BuildShop(ui);
		SceneBuilder.Set(shop, "m_tutorialShop", SceneBuilder.State("Shop", "shop", tutorials,
			SceneBuilder.Step("THE SHOP", "Spend diamonds on coin bundles here. Coins heal players and buy them on the market.")));
		// Each Join appends to the manager's arrays, so the call order here sets the order of
		// screens and buttons; the team editor goes under the Options screen id.
		Join(manager, sideMenu, "ShopButton", "Shop", MainMenuManager.MainMenuScreens.Shop, shop.gameObject);
		Join(manager, sideMenu, "TeamEditButton", "Edit Team", MainMenuManager.MainMenuScreens.Options, BuildTeamInfoEditor(ui).gameObject);
		Join(manager, sideMenu, "KitSetupButton", "Kit", MainMenuManager.MainMenuScreens.KitSetup, BuildKitSetupScreen(ui).gameObject);
	}

	/// <summary>
	/// Joins one screen to the menu: the content is switched off and listed as the only object of a
	/// new ScreenView, and a side menu button is made that points at the same screen id.
	/// </summary>
	static void Join(MainMenuManager manager, Transform sideMenu, string buttonName, string text, MainMenuManager.MainMenuScreens screen, GameObject content) {
		content.SetActive(false);
		// The enum value's name gives the object name, for example "ShopScreen".
		ScreenView view = SceneBuilder.Add<ScreenView>(screen + "Screen", manager.transform.parent);
		SceneBuilder.Set(view, "m_screenID", screen);
		SceneBuilder.Set(view, "m_screenObjects", new GameObject[] { content });
		// Reads the current array, stores a copy one longer with the view at the end; with three
		// screens already set, m_screens ends with four.
		SceneBuilder.Set(manager, "m_screens", Append((ScreenView[])SceneBuilder.Get(manager, "m_screens"), view));

		UIButton button = SceneBuilder.Button(buttonName, sideMenu, text);
		// The button's own sprite starts in the darker unselected colour.
		button.gameObject.AddComponent<UISprite>().color = UnselectedButtonColor;
		MainMenuButtonView buttonView = button.gameObject.AddComponent<MainMenuButtonView>();
		SceneBuilder.Set(buttonView, "m_screenToShow", screen);
		SceneBuilder.Set(buttonView, "m_button", button);
		SceneBuilder.Set(buttonView, "m_isShadedWhenNotSelected", true);
		// Same read, append and store back as for the screens.
		SceneBuilder.Set(manager, "m_mainMenuButtons", Append((MainMenuButtonView[])SceneBuilder.Get(manager, "m_mainMenuButtons"), buttonView));
	}

	/// <summary>
	/// Returns a new array and leaves the input unchanged, so callers must store the result; [a, b]
	/// with c gives [a, b, c], and an empty array gives [c].
	/// </summary>
	static T[] Append<T>(T[] array, T item) {
		T[] longer = new T[array.Length + 1];
		array.CopyTo(longer, 0);
		longer[array.Length] = item;
		return longer;
	}

	#region Shop

	/// <summary>
	/// The coins and diamonds tabs (coins first), a bundle entry with its buy button per coin bundle
	/// id, and the status label, saved hidden.
	/// </summary>
	static ShopView BuildShop(Transform parent) {
		ShopView shop = SceneBuilder.Add<ShopView>("Shop", parent);
		Transform root = shop.transform;
		GameObject coinsView = SceneBuilder.Create("CoinsView", root);
		GameObject diamondsView = SceneBuilder.Create("DiamondsView", root);
		// Coins shows first, since only the diamonds view starts off.
		diamondsView.SetActive(false);
		UIButton coinsTab = SceneBuilder.Button("CoinsTab", root, "Coins");
		UIButton diamondsTab = SceneBuilder.Button("DiamondsTab", root, "Diamonds");
		// The two tabs sit 300 apart, side by side above the entries.
		coinsTab.transform.localPosition = new Vector3(-150f, 300f, 0f);
		diamondsTab.transform.localPosition = new Vector3(150f, 300f, 0f);

		CoinIAPEntryView[] entries = new CoinIAPEntryView[CoinBundleIDs.Length];
		UIButton[] buyButtons = new UIButton[CoinBundleIDs.Length];
		for (int i = 0; i < entries.Length; i++) {
			entries[i] = SceneBuilder.Add<CoinIAPEntryView>(CoinBundleIDs[i], coinsView.transform);
			// Three ids give x = -300, 0 and 300, centred on the coins view.
			entries[i].transform.localPosition = new Vector3(-300f + 300f * i, 0f, 0f);
			SceneBuilder.Set(entries[i], "m_bundleID", CoinBundleIDs[i]);
			// Runs after m_bundleID is set; AutoWire only fills Unity object fields that are still
			// null, each with a child named after the field.
			SceneBuilder.AutoWire(entries[i]);
			// Buy button i is a child of entry i and lands at index i of m_coinIAPBuyButtons,
			// matching m_coinIAPEntryViews.
			buyButtons[i] = SceneBuilder.Button(CoinBundleIDs[i] + "BuyButton", entries[i].transform, "Buy");
		}

		UILabel status = SceneBuilder.Label("Status", root);
		status.gameObject.SetActive(false);
		// Views and tab buttons are index-aligned: 0 is coins, 1 is diamonds.
		SceneBuilder.Set(shop, "m_currencyViews", new GameObject[] { coinsView, diamondsView });
		SceneBuilder.Set(shop, "m_currencyViewButtons", new UIButton[] { coinsTab, diamondsTab });
		SceneBuilder.Set(shop, "m_coinIAPEntryViews", entries);
		SceneBuilder.Set(shop, "m_coinIAPBuyButtons", buyButtons);
		SceneBuilder.Set(shop, "m_statusLabel", status);
		SceneBuilder.Set(shop, "m_selectedNavButtonColor", SelectedButtonColor);
		// Unselected tabs here use black, not UnselectedButtonColor.
		SceneBuilder.Set(shop, "m_deselectedNavButtonColor", Color.black);
		// The field name string is used exactly as the view spells it.
		SceneBuilder.Set(shop, "m_SelecteViewGradientTrans", SceneBuilder.Add<UISprite>("SelectedGradient", root).transform);
		return shop;
	}

	#endregion

	#region Team info editor

	/// <summary>
	/// The name and badge screen (shown first) and the kit screen, their nav buttons and the save
	/// button, which the name and badge screen also enables for a legal name.
	/// </summary>
	static TeamInfoEditorView BuildTeamInfoEditor(Transform parent) {
		TeamInfoEditorView editor = SceneBuilder.Add<TeamInfoEditorView>("TeamInfoEditor", parent);
		Transform root = editor.transform;
		// Made before the name and badge view, which receives it.
		UIButton saveButton = SceneBuilder.Button("TeamSaveButton", root, "Save");
		UIButton nameBadgeTab = SceneBuilder.Button("NameBadgeTab", root, "Name & Badge");
		UIButton kitTab = SceneBuilder.Button("KitTab", root, "Kit");
		// One gradient serves both the name and badge view and the kit colour slider.
		Gradient colours = SignUpScene.ColourGradient();

		TeamNameBadgeView nameBadge = BuildTeamNameBadge(root, saveButton, colours);

		GameObject kitScreen = SceneBuilder.Create("KitScreen", root);
		// The kit preview and the pattern picker are given this same material instance.
		Material kitMaterial = new Material(Shader.Find("Kit"));
		KitPreviewManager preview = KitPreview(kitScreen.transform, kitMaterial, colours);
		PlayerPreviewView playerPreview = SquadTransferScene.BuildPlayerPreview("KitPlayerPreview", kitScreen.transform);
		// The kit screen starts off so name and badge shows first; m_screens and m_navButtons
		// below are index-aligned, 0 for name and badge, 1 for kit.
		kitScreen.SetActive(false);

		SceneBuilder.Set(editor, "m_navButtons", new UIButton[] { nameBadgeTab, kitTab });
		SceneBuilder.Set(editor, "m_screens", new GameObject[] { nameBadge.gameObject, kitScreen });
		SceneBuilder.Set(editor, "m_saveButton", saveButton);
		SceneBuilder.Set(editor, "m_teamNameBadgeView", nameBadge);
		SceneBuilder.Set(editor, "m_kitPreviewManager", preview);
		SceneBuilder.Set(editor, "m_kitSectionSelectorView", BuildKitSectionSelector(kitScreen.transform));
		SceneBuilder.Set(editor, "m_kitPatternPickerView", SignUpScene.BuildKitPatternPicker(kitScreen.transform, kitMaterial));
		// Reads the preview's m_previewCam, which BuildPlayerPreview must have set, and hands its
		// game object to the editor.
		SceneBuilder.Set(editor, "m_playerCamGO", ((Camera)SceneBuilder.Get(playerPreview, "m_previewCam")).gameObject);
		SceneBuilder.Set(editor, "m_selectedButtonColor", SelectedButtonColor);
		SceneBuilder.Set(editor, "m_playerPreviewView", playerPreview);
		return editor;
	}

	/// <summary>
	/// The sign-up's name and badge picker, its badges laid out unscrolled.
	/// </summary>
	static TeamNameBadgeView BuildTeamNameBadge(Transform parent, UIButton saveButton, Gradient colours) {
		TeamNameBadgeView view = SceneBuilder.Add<TeamNameBadgeView>("NameBadgeScreen", parent);
		SignUpScene.BuildTeamNameBadge(view, saveButton, colours, 0f);
		return view;
	}

	/// <summary>
	/// Shared by the team editor and the kit setup screen; the colour slider is a child of the
	/// preview and takes the given gradient.
	/// </summary>
	static KitPreviewManager KitPreview(Transform parent, Material kitMaterial, Gradient colours) {
		KitPreviewManager preview = SceneBuilder.Add<KitPreviewManager>("KitPreviewManager", parent);
		SceneBuilder.Set(preview, "m_kitMat", kitMaterial);
		SceneBuilder.Set(preview, "m_colorSlider", SceneBuilder.Add<UISlider>("KitColorSlider", preview.transform));
		SceneBuilder.Set(preview, "m_colorSliderGradient", colours);
		return preview;
	}

	/// <summary>
	/// One icon per kit colour: shirt, second shirt colour, shorts, socks, number.
	/// </summary>
	static KitSectionSelectorView BuildKitSectionSelector(Transform parent) {
		KitSectionSelectorView selector = SceneBuilder.Add<KitSectionSelectorView>("KitSectionSelector", parent);
		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("SectionScrollView", selector.transform);
		// The clip region is centred on the scroll view, 200 wide and 100 high.
		scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 200f, 100f);
		UICenterOnChild centerOnChild = SceneBuilder.Add<UICenterOnChild>("Sections", scrollView.transform);
		string[] sections = { "Shirt", "ShirtSecond", "Shorts", "Socks", "Number" };
		Transform[] icons = new Transform[sections.Length];
		for (int i = 0; i < icons.Length; i++) {
			icons[i] = SceneBuilder.Add<UISprite>(sections[i] + "Icon", centerOnChild.transform).transform;
			// Icons sit 150 apart, from x = 0 for Shirt to x = 600 for Number, so icon index i is
			// kit section i.
			icons[i].localPosition = new Vector3(i * 150f, 0f, 0f);
		}
		SceneBuilder.Set(selector, "m_previousKitSectionButton", SceneBuilder.Button("PreviousSectionButton", selector.transform, "<"));
		SceneBuilder.Set(selector, "m_nextKitSectionButton", SceneBuilder.Button("NextSectionButton", selector.transform, ">"));
		SceneBuilder.Set(selector, "m_centerOnChild", centerOnChild);
		SceneBuilder.Set(selector, "m_kitSectionIcons", icons);
		return selector;
	}

	#endregion

	#region Kit setup

	/// <summary>
	/// The landing view's shirt, shorts and socks buttons; the kit preview with its colour slider
	/// and colour picker, the pattern arrows, the colour buttons and discard and save, all saved
	/// hidden until a section is chosen.
	/// </summary>
	static KitSetupScreenView BuildKitSetupScreen(Transform parent) {
		KitSetupScreenView view = SceneBuilder.Add<KitSetupScreenView>("KitSetupScreen", parent);
		Transform root = view.transform;

		GameObject landing = SceneBuilder.Create("Landing", root);
		SceneBuilder.Set(view, "m_shirtSectionButton", SceneBuilder.Button("ShirtSectionButton", landing.transform, "Shirt"));
		SceneBuilder.Set(view, "m_shortsSectionButton", SceneBuilder.Button("ShortsSectionButton", landing.transform, "Shorts"));
		SceneBuilder.Set(view, "m_socksSectionButton", SceneBuilder.Button("SocksSectionButton", landing.transform, "Socks"));

		// A material and gradient of its own, separate from those of the team editor.
		KitPreviewManager preview = KitPreview(root, new Material(Shader.Find("Kit")), SignUpScene.ColourGradient());
		// The picker is a child of the preview, so it is hidden and shown with it.
		BuildColourPicker(preview.transform);
		preview.gameObject.SetActive(false);

		GameObject patternPicker = SceneBuilder.Create("PatternPicker", root);
		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("PatternScrollView", patternPicker.transform);
		// A 400 by 300 clip region around the pattern sprites.
		scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 400f, 300f);
		UICenterOnChild centerOnChild = SceneBuilder.Add<UICenterOnChild>("PatternSprites", scrollView.transform);
		Transform[] patternSprites = new Transform[PatternKeywords.Length];
		for (int i = 0; i < patternSprites.Length; i++) {
			patternSprites[i] = SceneBuilder.Add<UISprite>(PatternKeywords[i], centerOnChild.transform).transform;
			// Seven keywords at 250 apart put PATTERN_NONE at x = 1500.
			patternSprites[i].localPosition = new Vector3(i * 250f, 0f, 0f);
		}
		SceneBuilder.Set(view, "m_patternLeftButton", SceneBuilder.Button("PatternLeftButton", patternPicker.transform, "<"));
		SceneBuilder.Set(view, "m_patternRightButton", SceneBuilder.Button("PatternRightButton", patternPicker.transform, ">"));
		patternPicker.SetActive(false);

		GameObject saveChanges = SceneBuilder.Create("SaveChanges", root);
		SceneBuilder.Set(view, "m_discardButton", SceneBuilder.Button("KitDiscardButton", saveChanges.transform, "Discard"));
		SceneBuilder.Set(view, "m_saveButton", SceneBuilder.Button("KitSaveButton", saveChanges.transform, "Save"));
		saveChanges.SetActive(false);

		GameObject colorButtons = SceneBuilder.Create("ColourButtons", root);
		SceneBuilder.Set(view, "m_shirtColourButton", SceneBuilder.Button("ShirtColourButton", colorButtons.transform, "Shirt"));
		SceneBuilder.Set(view, "m_shirtSecondColourButton", SceneBuilder.Button("ShirtSecondColourButton", colorButtons.transform, "Second"));
		SceneBuilder.Set(view, "m_numberColourButton", SceneBuilder.Button("NumberColourButton", colorButtons.transform, "Number"));
		// Only the landing view is left switched on.
		colorButtons.SetActive(false);

		SceneBuilder.Set(view, "m_kitPreviewManager", preview);
		SceneBuilder.Set(view, "m_patternPicker", patternPicker);
		SceneBuilder.Set(view, "m_centerOnChild", centerOnChild);
		SceneBuilder.Set(view, "m_kit_pattern_sprites", patternSprites);
		// The same static array is handed over, not a copy.
		SceneBuilder.Set(view, "m_pattern_keywords", PatternKeywords);
		SceneBuilder.Set(view, "m_landingScreen", landing);
		SceneBuilder.Set(view, "m_saveChangesButtonContainer", saveChanges);
		SceneBuilder.Set(view, "m_colorContextButtons", colorButtons);
		return view;
	}

	/// <summary>
	/// The hue bar and the 200 by 200 saturation (across) and brightness (up) panel with its thumb;
	/// both textures draw with their own materials.
	/// </summary>
	static ColourPickerView BuildColourPicker(Transform parent) {
		ColourPickerView picker = SceneBuilder.Add<ColourPickerView>("ColourPicker", parent);
		UITexture panel = SceneBuilder.Add<UITexture>("BrightnessSaturationPanel", picker.transform);
		panel.SetDimensions(200, 200);
		// The collider matches the 200 by 200 panel, so touches across the whole panel reach it.
		panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
		UITexture hue = SceneBuilder.Add<UITexture>("HueTexture", picker.transform);
		hue.material = new Material(Shader.Find("Hue"));
		SceneBuilder.Set(picker, "m_colour_bar", SceneBuilder.Add<UISlider>("HueBar", picker.transform));
		// The same UITexture fills both the widget and the texture fields.
		SceneBuilder.Set(picker, "m_brightnessSaturationWidget", panel);
		SceneBuilder.Set(picker, "m_hueTexture", hue);
		SceneBuilder.Set(picker, "m_brightnessSaturationTexture", panel);
		SceneBuilder.Set(picker, "m_brightnessSaturationThumb", SceneBuilder.Add<UISprite>("Thumb", panel.transform).transform);
		SceneBuilder.Set(picker, "m_brightnessSaturationMaterial", new Material(Shader.Find("BrightnessSaturation")));
		// The hue texture's material itself is handed over as m_hueMaterial.
		SceneBuilder.Set(picker, "m_hueMaterial", hue.material);
		return picker;
	}

	#endregion
}
