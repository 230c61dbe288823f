using UnityEngine;

/// <summary>
/// The MainMenu scene's squad list and transfer market, each a hub list with its tab button, the
/// player detail panel they both open, the transfer market's manager and tutorial, and the
/// placeholder prefabs of their entries.
/// </summary>
public static class SquadTransferScene {
	const string SquadEntryPath = "SquadTransfer/SquadEntryView";
	const string TransferMarketEntryPath = "SquadTransfer/TransferMarketPlayerEntryView";
	static readonly Color SelectedColor = new Color(125f / 255f, 117f / 255f, 21f / 255f);
	static readonly Color InTeamColor = new Color(0.2f, 0.7f, 0.2f);
	static readonly Color OutOfTeamColor = new Color(0.4f, 0.4f, 0.4f);

	public static void RegisterPrefabs() {
		Engine.RegisterPrefab(SquadEntryPath, SquadEntry);
		Engine.RegisterPrefab(TransferMarketEntryPath, TransferMarketEntry);
	}

	/// <summary>
	/// The lists hang under the hub's tabs, saved switched off until their button opens them; the
	/// detail panel and the manager stay switched on so the lists can reach them. The market's
	/// tutorial joins the TutorialManager's states, which it reads when it wakes.
	/// </summary>
	public static SquadView Build(HubView hubView, TeamView teamView, Transform tutorials) {
		Transform tabs = hubView.transform.Find("HubTabs");
		Transform ui = hubView.transform.parent;

		SceneBuilder.Add<TransferMarketManager>("TransferMarketManager", ui);
		BuildPlayerDetailView(ui);

		SquadView squad = BuildSquadView(tabs, hubView.transform, teamView);
		HubListsScene.Join(hubView, squad, "SquadButton", "Squad", tabs);
		HubListsScene.Join(hubView, BuildTransferMarket(tabs, tutorials), "TransferMarketButton", "Transfers", tabs);
		return squad;
	}

	/// <summary>
	/// A hub list, saved switched on, whose grid orders its rows by the list's custom sort, with its
	/// status label and spinner saved hidden.
	/// </summary>
	static T List<T>(string name, Transform parent, string entryPath) where T : HubListView {
		T view = HubListsScene.List<T>(name, parent, entryPath);
		view.gameObject.SetActive(true);
		view.Grid.sorting = UIGrid.Sorting.Custom;
		view.Grid.cellHeight = 80f;
		((UILabel)SceneBuilder.Get(view, "m_statusLabel")).gameObject.SetActive(false);
		((GameObject)SceneBuilder.Get(view, "m_spinner")).SetActive(false);
		SceneBuilder.Set(view, "m_mainWidget", view.gameObject.AddComponent<UIWidget>());
		SceneBuilder.Set(view, "m_buttonSelectedColor", SelectedColor);
		return view;
	}

	/// <summary>
	/// The column buttons in the order of the list's ColumnID, black until chosen.
	/// </summary>
	static UIButton[] Columns(Transform parent, params string[] names) {
		Transform header = SceneBuilder.Create("Columns", parent).transform;
		UIButton[] buttons = new UIButton[names.Length];
		for (int i = 0; i < names.Length; i++) {
			buttons[i] = SceneBuilder.Button(names[i] + "Column", header, names[i]);
			buttons[i].gameObject.AddComponent<UISprite>();
			buttons[i].defaultColor = Color.black;
		}
		return buttons;
	}

	static UISprite[] Stars(Transform parent) {
		Transform stars = SceneBuilder.Create("Stars", parent).transform;
		UISprite[] sprites = new UISprite[5];
		for (int i = 0; i < sprites.Length; i++) {
			sprites[i] = SceneBuilder.Add<UISprite>("Star" + i, stars);
		}
		return sprites;
	}

	#region Squad

	/// <summary>
	/// Column buttons, the update button (saved disabled) and the "pick eleven" label (saved hidden,
	/// as a squad opens with its eleven chosen), and the stats of one player of the eleven.
	/// </summary>
	static SquadView BuildSquadView(Transform tabs, Transform mainMenuArea, TeamView teamView) {
		SquadView view = List<SquadView>("SquadView", tabs, SquadEntryPath);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_columnButtons", Columns(root, "Name", "Pos", "Skill", "Age", "InTeam"));
		UIButton update = SceneBuilder.Button("UpdateSquadButton", root, "Update");
		update.isEnabled = false;
		SceneBuilder.Set(view, "m_updateSquadButton", update);
		UILabel numInTeam = SceneBuilder.Label("NumInTeam", root, "Pick 11 players for your team");
		numInTeam.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_numInTeamLabel", numInTeam);
		SceneBuilder.Set(view, "m_mainMenuAreaTrans", mainMenuArea);

		PlayerStatView stats = SceneBuilder.Add<PlayerStatView>("PlayerStats", root);
		SceneBuilder.Set(stats, "m_activeTeam", teamView);
		SceneBuilder.AutoWire(stats);

		view.gameObject.SetActive(false);
		return view;
	}

	/// <summary>
	/// A squad row: name, position, age, skill stars, the fitness colour, the in-team toggle (a
	/// two-step slider with its thumb and background), the "On Sale" label (saved hidden), the info
	/// button and the "new" mark of a player just bought.
	/// </summary>
	static GameObject SquadEntry() {
		SquadEntryView view = SceneBuilder.Add<SquadEntryView>("SquadEntryView");
		Transform root = view.transform;
		UISlider toggle = SceneBuilder.Add<UISlider>("m_inTeamToggle", root);
		toggle.numberOfSteps = 2;
		toggle.backgroundWidget = toggle.gameObject.AddComponent<UISprite>();
		toggle.foregroundWidget = SceneBuilder.Add<UISprite>("Foreground", toggle.transform);
		toggle.thumb = SceneBuilder.Add<UISprite>("Thumb", toggle.transform).transform;
		SceneBuilder.Set(view, "m_inTeamToggle", toggle);
		SceneBuilder.Set(view, "m_infoButton", SceneBuilder.Button("m_infoButton", root, "i"));
		SceneBuilder.Set(view, "m_starSprites", Stars(root));
		SceneBuilder.Set(view, "m_fitnessColors", new Color[] { Color.red, new Color(1f, 0.5f, 0f), Color.yellow, new Color(0.6f, 0.9f, 0.2f), Color.green });
		SceneBuilder.Set(view, "outOfTeamSliderColor", OutOfTeamColor);
		SceneBuilder.Set(view, "inTeamSliderColor", InTeamColor);
		SceneBuilder.Set(view, "m_widget", view.gameObject.AddComponent<UIWidget>());
		SceneBuilder.AutoWire(view);
		((UILabel)SceneBuilder.Get(view, "m_availability")).gameObject.SetActive(false);
		((GameObject)SceneBuilder.Get(view, "m_newStatusGO")).AddComponent<UILabel>().text = "NEW";
		// Saved switched on: each copy wakes as it is made.
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	#endregion

	#region Transfer market

	/// <summary>
	/// The market's tab opens a plain list holding the search and the players views, which
	/// TransferMarketViewManager switches between (in the order of its TransferMarketView).
	/// </summary>
	static HubListView BuildTransferMarket(Transform tabs, Transform tutorials) {
		HubListView market = SceneBuilder.Add<HubListView>("TransferMarketView", tabs);
		TransferMarketSearchView search = BuildSearchView(market.transform);
		TransferMarketPlayersView players = BuildPlayersView(market.transform);
		SceneBuilder.Set(market, "m_scrollView", SceneBuilder.Get(players, "m_scrollView"));
		SceneBuilder.Set(market, "m_grid", players.Grid);

		TransferMarketViewManager manager = market.gameObject.AddComponent<TransferMarketViewManager>();
		SceneBuilder.Set(manager, "m_views", new GameObject[] { search.gameObject, players.gameObject });
		SceneBuilder.Set(manager, "m_marketTutorial", BuildMarketTutorial(tutorials));

		market.gameObject.SetActive(false);
		return market;
	}

	/// <summary>
	/// Position buttons in PlayerPosition order, the age range bar, five skill stars (one tier
	/// each) and the search button.
	/// </summary>
	static TransferMarketSearchView BuildSearchView(Transform parent) {
		TransferMarketSearchView view = SceneBuilder.Add<TransferMarketSearchView>("SearchView", parent);
		Transform root = view.transform;
		string[] positions = System.Enum.GetNames(typeof(Player.PlayerPosition));
		UIButton[] positionButtons = new UIButton[positions.Length];
		for (int i = 0; i < positions.Length; i++) {
			positionButtons[i] = SceneBuilder.Button(positions[i] + "Button", root, positions[i]);
			positionButtons[i].gameObject.AddComponent<UISprite>();
		}
		UIButton[] skillButtons = new UIButton[5];
		for (int i = 0; i < skillButtons.Length; i++) {
			skillButtons[i] = SceneBuilder.Add<UIButton>("SkillStar" + i, root);
			skillButtons[i].gameObject.AddComponent<UISprite>();
		}
		SceneBuilder.Set(view, "m_positionButtons", positionButtons);
		SceneBuilder.Set(view, "m_skillButtons", skillButtons);
		SceneBuilder.Set(view, "m_ageRangeBar", BuildAgeRangeBar(root));
		SceneBuilder.Set(view, "m_searchButton", SceneBuilder.Button("SearchButton", root, "Search"));
		SceneBuilder.Set(view, "m_positionButtonSelectedColor", SelectedColor);
		SceneBuilder.Set(view, "m_positionButtonDefaultColor", Color.black);
		return view;
	}

	static UIRangeBar BuildAgeRangeBar(Transform parent) {
		UIRangeBar bar = SceneBuilder.Add<UIRangeBar>("AgeRange", parent);
		SceneBuilder.Label("Title", bar.transform, "Age");
		SceneBuilder.Set(bar, "m_minSlider", SceneBuilder.Add<UISlider>("MinAge", bar.transform));
		SceneBuilder.Set(bar, "m_maxSlider", SceneBuilder.Add<UISlider>("MaxAge", bar.transform));
		SceneBuilder.Set(bar, "m_minLabel", SceneBuilder.Label("MinAgeLabel", bar.transform));
		SceneBuilder.Set(bar, "m_maxLabel", SceneBuilder.Label("MaxAgeLabel", bar.transform));
		return bar;
	}

	/// <summary>
	/// Saved switched on beside the search view: the server stand-in answers a search at once, within
	/// the click, so the view's Start must already have subscribed it to the results when the first
	/// search is made. Until then it shows its status and columns under the search view; the page
	/// buttons are saved hidden until a list of results shows them.
	/// </summary>
	static TransferMarketPlayersView BuildPlayersView(Transform parent) {
		TransferMarketPlayersView view = List<TransferMarketPlayersView>("PlayersView", parent, TransferMarketEntryPath);
		Transform root = view.transform;
		SceneBuilder.Set(view, "m_columnButtons", Columns(root, "Name", "Pos", "Skill", "Age", "Price", "Buy"));
		SceneBuilder.Set(view, "m_backToSearchMenuButton", SceneBuilder.Button("BackToSearchButton", root, "Back"));
		UIButton next = SceneBuilder.Button("NextPageButton", root, ">");
		UIButton previous = SceneBuilder.Button("PreviousPageButton", root, "<");
		next.gameObject.SetActive(false);
		previous.gameObject.SetActive(false);
		SceneBuilder.Set(view, "m_nextQueriedPlayersSetButton", next);
		SceneBuilder.Set(view, "m_previousQueriedPlayersSetButton", previous);
		return view;
	}

	/// <summary>
	/// A market row: name, position, age, price with its currency, skill stars and the buy button
	/// over its sprite.
	/// </summary>
	static GameObject TransferMarketEntry() {
		TransferMarketPlayerEntryView view = SceneBuilder.Add<TransferMarketPlayerEntryView>("TransferMarketPlayerEntryView");
		Transform root = view.transform;
		UIButton buy = SceneBuilder.Button("m_buyButton", root, "Buy");
		SceneBuilder.Set(view, "m_buyButton", buy);
		SceneBuilder.Set(view, "m_actionButtonSprite", buy.gameObject.AddComponent<UISprite>());
		SceneBuilder.Set(view, "m_starSprites", Stars(root));
		SceneBuilder.AutoWire(view);
		view.gameObject.SetActive(true);
		return view.gameObject;
	}

	static TutorialState BuildMarketTutorial(Transform tutorials) {
		return SceneBuilder.State("TransferMarket", "transfer_market", tutorials,
			SceneBuilder.Step("TRANSFER MARKET", "Pick a position, an age range and a skill level, then search for players on sale."),
			SceneBuilder.Step("BUY A PLAYER", "Tap Buy on a player to see him. If you can afford him, buy him and he joins your squad."));
	}

	#endregion

	#region Player detail

	/// <summary>
	/// The panel's content is saved hidden until Init shows it: name input (its collider switched
	/// off when buying), position, age, stars, the two stats, price with the hold-to-change buttons,
	/// value and the difference to it, the buy/sell button and the 3D preview.
	/// </summary>
	static void BuildPlayerDetailView(Transform parent) {
		PlayerDetailView view = SceneBuilder.Add<PlayerDetailView>("PlayerDetailView", parent);
		GameObject content = SceneBuilder.Create("PlayerDetail", view.transform);
		Transform root = content.transform;

		UIInput name = SceneBuilder.Add<UIInput>("NameInput", root);
		name.label = SceneBuilder.Label("Label", name.transform);
		SceneBuilder.Set(view, "m_name", name);
		SceneBuilder.Set(view, "m_nameInputCollider", name.gameObject.AddComponent<BoxCollider2D>());
		SceneBuilder.Set(view, "m_pencilIconGO", SceneBuilder.Add<UISprite>("PencilIcon", root).gameObject);
		SceneBuilder.Set(view, "m_position", SceneBuilder.Label("Position", root));
		SceneBuilder.Set(view, "m_age", SceneBuilder.Label("Age", root));
		SceneBuilder.Set(view, "m_starSprites", Stars(root));
		SceneBuilder.Set(view, "m_stat1TitleLabel", SceneBuilder.Label("Stat1Title", root));
		SceneBuilder.Set(view, "m_stat1StatLabel", SceneBuilder.Label("Stat1", root));
		SceneBuilder.Set(view, "m_stat2TitleLabel", SceneBuilder.Label("Stat2Title", root));
		SceneBuilder.Set(view, "m_stat2StatLabel", SceneBuilder.Label("Stat2", root));

		SceneBuilder.Set(view, "m_priceLabel", SceneBuilder.Label("Price", root));
		SceneBuilder.Set(view, "m_currencySprite", SceneBuilder.Add<UISprite>("Currency", root));
		SceneBuilder.Set(view, "m_decreasePriceButtonGO", PriceButton(view, "DecreasePriceButton", "-", "m_decreasePriceButtonTrigger", root));
		SceneBuilder.Set(view, "m_increasePriceButtonGO", PriceButton(view, "IncreasePriceButton", "+", "m_increasePriceButtonTrigger", root));
		GameObject valueContainer = SceneBuilder.Create("PlayerValue", root);
		SceneBuilder.Label("Title", valueContainer.transform, "Value");
		SceneBuilder.Set(view, "m_valueLabel", SceneBuilder.Label("Value", valueContainer.transform));
		SceneBuilder.Set(view, "m_playerValueContainer", valueContainer);
		SceneBuilder.Set(view, "m_valueToPriceDiff", SceneBuilder.Label("ValueToPriceDiff", root));

		UIButton buySell = SceneBuilder.Button("BuySellButton", root);
		SceneBuilder.Set(view, "m_buySellButton", buySell);
		SceneBuilder.Set(view, "m_buySellButtonLabel", buySell.GetComponentInChildren<UILabel>(true));
		SceneBuilder.Set(view, "m_backButton", SceneBuilder.Button("PlayerDetailBackButton", root, "Back"));
		SceneBuilder.Set(view, "m_playerPreviewView", BuildPlayerPreview("PlayerPreview", root));
		SceneBuilder.Set(view, "m_mainContainer", content);
		content.SetActive(false);
	}

	static GameObject PriceButton(PlayerDetailView view, string name, string text, string triggerField, Transform parent) {
		UIButton button = SceneBuilder.Button(name, parent, text);
		SceneBuilder.Set(view, triggerField, button.gameObject.AddComponent<UIEventListener>());
		return button.gameObject;
	}

	/// <summary>
	/// The preview camera (saved off), the texture it draws to (saved hidden) and the spinner shown
	/// while the model loads.
	/// </summary>
	internal static PlayerPreviewView BuildPlayerPreview(string name, Transform parent) {
		PlayerPreviewView preview = SceneBuilder.Add<PlayerPreviewView>(name, parent);
		Camera camera = SceneBuilder.Add<Camera>("PreviewCamera", preview.transform);
		camera.transform.localPosition = new Vector3(0f, 100f, 0f);
		camera.gameObject.SetActive(false);
		GameObject texture = SceneBuilder.Add<UITexture>("PreviewTexture", preview.transform).gameObject;
		texture.SetActive(false);
		SceneBuilder.Set(preview, "m_previewCam", camera);
		SceneBuilder.Set(preview, "m_previewTexture", texture);
		SceneBuilder.Set(preview, "m_spinner", SceneBuilder.Add<UISprite>("Spinner", preview.transform).gameObject);
		SceneBuilder.Set(preview, "m_cameraBGColor", new Color(0.1f, 0.1f, 0.1f, 1f));
		return preview;
	}

	#endregion
}
