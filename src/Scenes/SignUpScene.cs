using UnityEngine;

/// <summary>
/// The scene SignUp: SignUpManager with its three screens (team name and badge, kit, captain), the
/// title, next and back buttons, spinner and background mask; the player camera and its mask quad.
/// </summary>
public static class SignUpScene {
	static readonly string[] BadgeNames = {
		"badge_01", "badge_02", "badge_03", "badge_04", "badge_05", "badge_06", "badge_07", "badge_08", "badge_09", "badge_10"
	};
	/// <summary>
	/// The badge spacing TeamNameBadgeView lays them out with.
	/// </summary>
	const float BadgeSpacing = 175f;

	public static void Build() {
		SignUpManager manager = SceneBuilder.Add<SignUpManager>("SignUpManager");
		Transform root = manager.transform;
		// The UI is scaled into world units as NGUI's UIRoot does, away from the 3D captain.
		root.localScale = Vector3.one * (2f / 720f);

		UILabel title = SceneBuilder.Label("m_title", root);
		title.cachedTransform.localPosition = new Vector3(0f, 300f, 0f);
		TweenPosition titleTween = title.gameObject.AddComponent<TweenPosition>();
		titleTween.enabled = false;
		UIButton nextButton = SceneBuilder.Button("m_nextButton", root, "NEXT");
		UIButton backButton = SceneBuilder.Button("m_backButton", root, "BACK");
		GameObject spinner = SceneBuilder.Create("m_spinnerGO", root);
		spinner.SetActive(false);

		Gradient colours = ColourGradient();
		SignUpView[] screens = {
			BuildTeamNameBadgeScreen(root, nextButton, colours),
			BuildTeamKitScreen(root, colours),
			BuildCaptainNameScreen(root, nextButton)
		};
		screens[1].gameObject.SetActive(false);
		screens[2].gameObject.SetActive(false);
		SceneBuilder.BuildBackgroundMask(root);

		Camera playerCamera = SceneBuilder.Add<Camera>("PlayerCamera");
		MeshRenderer maskRenderer = SceneBuilder.Add<MeshRenderer>("BackgroundMaskQuad", playerCamera.transform);
		maskRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));

		SceneBuilder.Set(manager, "m_title", title);
		SceneBuilder.Set(manager, "m_titleTween", titleTween);
		SceneBuilder.Set(manager, "m_nextButton", nextButton);
		SceneBuilder.Set(manager, "m_backButton", backButton);
		SceneBuilder.Set(manager, "m_nextButtonLabel", nextButton.GetComponentInChildren<UILabel>(true));
		SceneBuilder.Set(manager, "m_signUpScreens", screens);
		SceneBuilder.Set(manager, "m_screenTitles", new string[] { "CREATE YOUR TEAM", "DESIGN YOUR KIT", "NAME YOUR CAPTAIN" });
		SceneBuilder.Set(manager, "m_backgroundMaskRenderer", maskRenderer);
		SceneBuilder.Set(manager, "m_playerCamera", playerCamera);
		SceneBuilder.Set(manager, "m_spinnerGO", spinner);

		SceneBuilder.Activate(manager.gameObject, playerCamera.gameObject);
	}

	/// <summary>
	/// White, the colours of the spectrum, then black: the badge and kit colour sliders pick from it.
	/// </summary>
	public static Gradient ColourGradient() {
		Gradient gradient = new Gradient();
		gradient.SetKeys(new GradientColorKey[] {
			new GradientColorKey(Color.white, 0f),
			new GradientColorKey(Color.red, 0.15f),
			new GradientColorKey(Color.yellow, 0.3f),
			new GradientColorKey(Color.green, 0.45f),
			new GradientColorKey(Color.cyan, 0.6f),
			new GradientColorKey(Color.blue, 0.75f),
			new GradientColorKey(Color.magenta, 0.9f),
			new GradientColorKey(Color.black, 1f)
		}, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		return gradient;
	}

	static SignUpView BuildTeamNameBadgeScreen(Transform root, UIButton nextButton, Gradient colours) {
		SignUpTeamNameBadgeView screen = SceneBuilder.Add<SignUpTeamNameBadgeView>("SignUpTeamNameBadgeView", root);
		TeamNameBadgeView view = screen.gameObject.AddComponent<TeamNameBadgeView>();
		// Scrolled so that the middle badge, once laid out, sits over the selector.
		BuildTeamNameBadge(view, nextButton, colours, (BadgeNames.Length - 1 - BadgeNames.Length / 2) * BadgeSpacing);
		SceneBuilder.Set(screen, "m_teamNameBadgeView", view);
		return screen;
	}

	/// <summary>
	/// The name input, the badges laid out in their scroll view (scrolled by the given amount) with
	/// left and right buttons, the colour slider, and the selector: a trigger the centred badge sits
	/// in, off until TeamNameBadgeView turns it on.
	/// </summary>
	internal static void BuildTeamNameBadge(TeamNameBadgeView view, UIButton nextButton, Gradient colours, float scrolled) {
		Transform root = view.transform;
		BoxCollider selector = view.gameObject.AddComponent<BoxCollider>();
		selector.isTrigger = true;
		selector.size = new Vector3(100f, 100f, 1f);
		selector.enabled = false;

		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("m_badgeScrollView", root);
		scrollView.transform.localPosition = new Vector3(scrolled, 0f, 0f);
		UIPanel panel = scrollView.gameObject.AddComponent<UIPanel>();
		panel.baseClipRegion = new Vector4(0f, 0f, 600f, 200f);
		panel.clipOffset = new Vector2(-scrolled, 0f);
		UICenterOnChild centerOnChild = SceneBuilder.Add<UICenterOnChild>("Badges", scrollView.transform);
		UISprite[] badges = new UISprite[BadgeNames.Length];
		for (int i = 0; i < badges.Length; i++) {
			badges[i] = SceneBuilder.Add<UISprite>(BadgeNames[i], centerOnChild.transform);
			badges[i].spriteName = BadgeNames[i];
			badges[i].SetDimensions(90, 90);
			badges[i].cachedTransform.localPosition = new Vector3(i * BadgeSpacing, 0f, 0f);
			badges[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(90f, 90f, 1f);
			badges[i].gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}

		SceneBuilder.Set(view, "m_nextButton", nextButton);
		SceneBuilder.Set(view, "m_teamName", SceneBuilder.Add<UIInput>("m_teamName", root));
		SceneBuilder.Set(view, "m_badges", badges);
		SceneBuilder.Set(view, "m_centerOnChild", centerOnChild);
		SceneBuilder.Set(view, "m_colorSlider", SceneBuilder.Add<UISlider>("m_colorSlider", root));
		SceneBuilder.Set(view, "m_colourGradient", colours);
		SceneBuilder.Set(view, "m_leftScrollButton", SceneBuilder.Button("m_leftScrollButton", root, "<"));
		SceneBuilder.Set(view, "m_rightScrollButton", SceneBuilder.Button("m_rightScrollButton", root, ">"));
		SceneBuilder.Set(view, "m_badgeScrollView", scrollView);
		SceneBuilder.Set(view, "m_selectorColllider", selector);
	}

	/// <summary>
	/// The pattern picker (stage 0), the colour slider of the kit preview (stages 1 to 5), the section
	/// symbol and the number colour label, all working on one kit material.
	/// </summary>
	static SignUpView BuildTeamKitScreen(Transform root, Gradient colours) {
		SignUpTeamKitView screen = SceneBuilder.Add<SignUpTeamKitView>("SignUpTeamKitView", root);
		Material kitMaterial = new Material(Shader.Find("Kit"));

		KitPreviewManager preview = SceneBuilder.Add<KitPreviewManager>("KitPreviewManager", screen.transform);
		SceneBuilder.Set(preview, "m_kitMat", kitMaterial);
		SceneBuilder.Set(preview, "m_colorSlider", SceneBuilder.Add<UISlider>("m_kitColorSlider", preview.transform));
		SceneBuilder.Set(preview, "m_colorSliderGradient", colours);

		GameObject symbolContainer = SceneBuilder.Create("m_kitSectionSymbolContainer", screen.transform);
		UISprite symbol = SceneBuilder.Add<UISprite>("m_kitSectionSymbol", symbolContainer.transform);
		GameObject numberColorLabel = SceneBuilder.Label("m_kitSectionNumberColorLabel", symbolContainer.transform, "NUMBERS").gameObject;

		SceneBuilder.Set(screen, "m_kitPreviewManager", preview);
		SceneBuilder.Set(screen, "m_kitPatternPickerView", BuildKitPatternPicker(screen.transform, kitMaterial));
		SceneBuilder.Set(screen, "m_kitSectionSymbolContainer", symbolContainer);
		SceneBuilder.Set(screen, "m_kitSectionNumberColorLabel", numberColorLabel);
		SceneBuilder.Set(screen, "m_kitSectionSymbol", symbol);
		SceneBuilder.Set(screen, "m_kitSectionTitles", new string[] {
			"CHOOSE A KIT PATTERN", "CHOOSE A SHIRT COLOUR", "CHOOSE A SECOND SHIRT COLOUR",
			"CHOOSE A SHORTS COLOUR", "CHOOSE A SOCKS COLOUR", "CHOOSE A NUMBER COLOUR"
		});
		return screen;
	}

	/// <summary>
	/// Seven thumbnails in a scroll view, one per pattern keyword; the last (no pattern) has no second
	/// colour.
	/// </summary>
	public static KitPatternPickerView BuildKitPatternPicker(Transform parent, Material kitMaterial) {
		KitPatternPickerView picker = SceneBuilder.Add<KitPatternPickerView>("KitPatternPickerView", parent);
		UIScrollView scrollView = SceneBuilder.Add<UIScrollView>("PatternScrollView", picker.transform);
		scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 400f, 300f);
		UICenterOnChild centerOnChild = SceneBuilder.Add<UICenterOnChild>("Patterns", scrollView.transform);
		KitPatternThumbnailView[] thumbnails = new KitPatternThumbnailView[7];
		for (int i = 0; i < thumbnails.Length; i++) {
			thumbnails[i] = SceneBuilder.Add<KitPatternThumbnailView>("Pattern" + (i + 1), centerOnChild.transform);
			thumbnails[i].transform.localPosition = new Vector3(i * 250f, 0f, 0f);
			SceneBuilder.Set(thumbnails[i], "m_primaryColorSprites", new UISprite[] { SceneBuilder.Add<UISprite>("Shirt", thumbnails[i].transform) });
			SceneBuilder.Set(thumbnails[i], "m_secondaryColorSprites", i < (int)KitManager.KIT_PATTERN.PATTERN_NONE ? new UISprite[] { SceneBuilder.Add<UISprite>("Pattern", thumbnails[i].transform) } : new UISprite[0]);
		}

		SceneBuilder.Set(picker, "m_previousPatternButton", SceneBuilder.Button("m_previousPatternButton", picker.transform, "<"));
		SceneBuilder.Set(picker, "m_nextPatternButton", SceneBuilder.Button("m_nextPatternButton", picker.transform, ">"));
		SceneBuilder.Set(picker, "m_centerOnChild", centerOnChild);
		SceneBuilder.Set(picker, "m_kitMat", kitMaterial);
		SceneBuilder.Set(picker, "m_patternThumbnailViews", thumbnails);
		return picker;
	}

	static SignUpView BuildCaptainNameScreen(Transform root, UIButton nextButton) {
		SignUpCaptainNameView screen = SceneBuilder.Add<SignUpCaptainNameView>("SignUpCaptainNameView", root);
		SceneBuilder.Set(screen, "m_nextButton", nextButton);
		SceneBuilder.Set(screen, "m_captainName", SceneBuilder.Add<UIInput>("m_captainName", screen.transform));
		return screen;
	}

}
