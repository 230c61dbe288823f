/*
 * Shows one player's details in a panel and drives either a purchase or a sale, rename and
 * relisting for that player. Init fills the panel, enables the controls for the chosen mode and
 * raises PlayerDetailViewDisplayed with true. The price buttons then change a working sale price
 * held here, and it is written to the player only when the main button is clicked. CloseView hides
 * the panel, raises the event with false and stops this component's coroutines. Clicks, name edits
 * and a main menu screen change all end up in CloseView.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Init must run before any handler, because every handler reads m_player.
/// </summary>
public class PlayerDetailView : MonoSingleton<PlayerDetailView>
{
    // Inspector Variables
    [SerializeField]
    private UIButton m_buySellButton = null;
    [SerializeField]
    private UIButton m_backButton = null;
    [SerializeField]
    private UIInput m_name = null;
    [SerializeField]
    private UILabel m_position = null;
    [SerializeField]
    private UILabel m_age = null;
    [SerializeField]
    private UILabel m_buySellButtonLabel = null;
    [SerializeField]
    private UILabel m_priceLabel = null;
    [SerializeField]
    private UILabel m_valueLabel = null;
    [SerializeField]
    private UILabel m_valueToPriceDiff = null;
    [SerializeField]
    private UILabel m_stat1TitleLabel = null;
    [SerializeField]
    private UILabel m_stat1StatLabel = null;
    [SerializeField]
    private UILabel m_stat2TitleLabel = null;
    [SerializeField]
    private UILabel m_stat2StatLabel = null;
    [SerializeField]
    private UISprite[] m_starSprites = null;
    [SerializeField]
    private UIEventListener m_decreasePriceButtonTrigger = null;
    [SerializeField]
    private UIEventListener m_increasePriceButtonTrigger = null;
    [SerializeField]
    private GameObject m_decreasePriceButtonGO = null;
    [SerializeField]
    private GameObject m_increasePriceButtonGO = null;
    [SerializeField]
    private GameObject m_mainContainer = null;
    [SerializeField]
    private GameObject m_playerValueContainer = null;
    [SerializeField]
    private GameObject m_pencilIconGO = null;
    [SerializeField]
    private Collider2D m_nameInputCollider = null;
    [SerializeField]
    private UISprite m_currencySprite = null;

    [SerializeField]
    private PlayerPreviewView m_playerPreviewView = null;

    // Member Variables
    private bool m_isBuying = false;
    /// <summary>
    /// Shared by both price buttons, so releasing either one ends whichever repeat loop is running.
    /// </summary>
    private bool m_priceButtonDown = false;
    private Player m_player = null;
    /// <summary>
    /// This is the working price the buttons change, and m_player.Price stays as it was until the
    /// main button is clicked.
    /// </summary>
    private int m_playerSalePrice = 0;
    private int m_incrementValue = 0;

    /// <summary>
    /// Called with true at the end of Init and with false in CloseView.
    /// </summary>
    public System.Action<bool> PlayerDetailViewDisplayed { get; set; }

    public bool IsInputtedPlayerNameLegal
    {
        get
        {
            // Takes an optional leading whitespace character, then 1 to 10 letters, digits,
            // hyphens, apostrophes or ampersands, each followed by at most one whitespace
            // character. For example "Jo Smith" passes, and "A  B" with a double space fails.
            return new System.Text.RegularExpressions.Regex("^\\s?([A-Za-z0-9-'&]\\s?){1,10}$").IsMatch(m_name.value);
        }
    }


    #region Unity Methods
    private void Awake()
    {
        // Set in Awake so that other scripts can reach the view before its Start runs.
        Instance = this;
    }


    private void Start()
    {
        EventDelegate.Add(m_buySellButton.onClick, HandleBuySellButtonClicked);
        EventDelegate.Add(m_backButton.onClick, HandleBackButtonClicked);

        m_decreasePriceButtonTrigger.onPress += HandleDecreasePriceButtonPressed;
        m_increasePriceButtonTrigger.onPress += HandleIncreasePriceButtonPressed;

        EventDelegate.Add(m_name.onChange, HandleNameChanged);

        // This subscription happens only if the main menu manager exists by this Start, and
        // OnDestroy removes it under the same check.
        if (MonoSingleton<MainMenuManager>.IsInitialized)
        {
            MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged += HandleMainMenuScreenChanged;
        }

    }


    void OnDestroy()
    {
        EventDelegate.Remove(m_buySellButton.onClick, HandleBuySellButtonClicked);
        EventDelegate.Remove(m_backButton.onClick, HandleBackButtonClicked);

        m_decreasePriceButtonTrigger.onPress -= HandleDecreasePriceButtonPressed;
        m_increasePriceButtonTrigger.onPress -= HandleIncreasePriceButtonPressed;

        EventDelegate.Remove(m_name.onChange, HandleNameChanged);

        if (MonoSingleton<MainMenuManager>.IsInitialized)
        {
            MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged -= HandleMainMenuScreenChanged;
        }
    }
    #endregion


    #region Public Methods
    public void Init(Player p, bool isBuying)
    {
        m_player = p;
        m_isBuying = isBuying;

        // Selling needs TeamIndex of 11 or more. Buying needs the matching balance, diamonds when
        // Currency is "diamonds" and coins otherwise, to be at least the price. For example, 900
        // coins against a price of 1,000 disables the button.
        m_buySellButton.isEnabled = !m_isBuying && p.TeamIndex >= 11 ||
                                    m_isBuying && !((m_player.Currency == "diamonds" ? TeamManager.ActiveTeam.Diamonds : TeamManager.ActiveTeam.Coins) < m_player.Price);

        m_name.enabled = !isBuying;
        m_nameInputCollider.enabled = !isBuying;
        NGUITools.SetActiveSelf(m_decreasePriceButtonGO, !m_isBuying);
        NGUITools.SetActiveSelf(m_increasePriceButtonGO, !m_isBuying);
        NGUITools.SetActiveSelf(m_playerValueContainer, !m_isBuying);
        NGUITools.SetActiveSelf(m_valueToPriceDiff.cachedGameObject, !m_isBuying);
        NGUITools.SetActiveSelf(m_pencilIconGO, !m_isBuying);

        m_name.label.text = p.Name;
        m_name.value = p.Name;
        m_position.text = p.Position.ToString();
        m_age.text = p.Age.ToString();

        SetSkillStars(p);
        SetStatsLabels(p);

        // An unlisted player has Price 0, so the editing starts from its Value.
        m_playerSalePrice = p.Price != 0 ? p.Price : p.Value;
        m_priceLabel.text = m_playerSalePrice.ToString("#,##0");

        if (!string.IsNullOrEmpty(p.Currency))
        {
            m_currencySprite.spriteName = p.Currency == "diamonds" ? "Diamond" : "Coins";
        }

        if (m_isBuying)
        {
            m_buySellButtonLabel.text = "BUY";
        }
        else
        {
            m_valueLabel.text = p.Value.ToString("#,##0");
            // The increment is 1% of the starting price with the fraction dropped, so 12,345 gives
            // 123, and the step is kept no smaller than that 1%.
            int onePercentOfPrice = (int)(m_playerSalePrice * 0.01f);
            m_incrementValue = Mathf.Clamp(Helper.RoundToNearestInterval(onePercentOfPrice, onePercentOfPrice), onePercentOfPrice, int.MaxValue);

            SetValueToPriceDiffLabel();

            // A listed player starts on "DELIST", and the repeat loop changes this to "UPDATE"
            // once the price moves away from the listed one.
            m_buySellButtonLabel.text = p.Price == 0 ? "SELL" : "DELIST";
        }

        NGUITools.SetActiveSelf(m_mainContainer, true);

        if (PlayerDetailViewDisplayed != null)
        {
            PlayerDetailViewDisplayed(true);
        }

        // Goalkeepers get a fixed kit texture from Resources, and everyone else gets the team kit.
        // CloseView's StopAllCoroutines can end this load.
        StartCoroutine(m_playerPreviewView.Init(p, p.Position == Player.PlayerPosition.Goalkeeper ? (Texture2D)Resources.Load("kits/MC/goalie_kit_1") : KitManager.LoadKit(true, true), TeamManager.ActiveTeam.KitNumberColor));
    }
    #endregion


    #region Private Methods
    /// <summary>
    /// Each star stands for 20 skill points, and star i is filled by clamp(skill - 20i, 0, 20) /
    /// 20. For example, skill 47 fills the first two stars, fills the third to 0.35 and leaves the
    /// rest empty.
    /// </summary>
    private void SetSkillStars(Player p)
    {
        for (int i = 0; i < m_starSprites.Length; i++)
        {
            int skillAmount = (int)p.Skill - i * 20;

            if (skillAmount > 20)
            {
                skillAmount = 20;
            }
            else if (skillAmount <= 0)
            {
                skillAmount = 0;
            }

            float amountNeeded = skillAmount / 20f;
            m_starSprites[i].fillAmount = amountNeeded;
        }
    }


    /// <summary>
    /// Goalkeepers and defenders show clean sheets, and every other position shows goals. A missing
    /// history shows "N/A", and a missing key inside the history shows "0".
    /// </summary>
    private void SetStatsLabels(Player p)
    {
        bool isParticularPosition = p.Position == Player.PlayerPosition.Goalkeeper || p.Position == Player.PlayerPosition.Defence;
        string particularStat = isParticularPosition ? "activeCleanSheets" : "activeScore";
        m_stat1TitleLabel.text = isParticularPosition ? "Clean Sheets" : "Goals Scored";

        m_stat2TitleLabel.text = "Matches Played";

        if (p.ContainsKey("history") && p.History != null)
        {
            m_stat1StatLabel.text = p.History.ContainsKey(particularStat) ? p.History.Get<int>(particularStat).ToString() : "0";
            m_stat2StatLabel.text = p.History.ContainsKey("activePlayed") ? p.History.Get<int>("activePlayed").ToString() : "0";
        }
        else
        {
            m_stat1StatLabel.text = "N/A";
            m_stat2StatLabel.text = "N/A";
        }
    }
    #endregion


    #region Event Handlers
    private void HandleBuySellButtonClicked()
    {
        // Any case other than an own player with TeamIndex 11 or more and not buying takes the
        // purchase path.
        if (m_player.TeamIndex >= 11 && !m_isBuying)
        {
            // A new listing, or a listed player whose working price has changed, is saved at the
            // new price. A listed player whose price is unchanged is delisted.
            if (m_player.Price == 0 || m_player.Price != m_playerSalePrice)
            {
                // Update the player data to the new listed price and currency
                m_player.Price = m_playerSalePrice;
                // A sale listing always uses coins, whatever currency the player had before.
                m_player.Currency = "coins";

                // Save the team
                StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam());

                // Track the sell event
                string eventName = "sellPlayerCoins";

                var eventData = new System.Collections.Generic.Dictionary<string, object>();
                eventData.Add("position", m_player.Position);
                eventData.Add("age", m_player.Age);
                eventData.Add("skill", m_player.Skill);
                eventData.Add("value", m_player.Value);
                // Price has already been set to the new sale price at this point, so the event
                // reports the listed amount.
                eventData.Add("price", m_player.Price);
                eventData.Add("coinsInBank", TeamManager.ActiveTeam.Coins);
                eventData.Add("averageTeamSkill", TeamManager.ActiveTeam.AveragePlayerSkill(false, true));

                AnalyticsManager.TrackEvent(eventName, eventData);

                CloseView();
            }
            else
            {
                // Delist from the transfer market
                StartCoroutine(MonoSingleton<TransferMarketManager>.Instance.DelistPlayerForSale(m_player, (isDelistSuccessful) =>
                    {
                        // The panel stays open if delisting fails.
                        if (isDelistSuccessful)
                        {
                            CloseView();
                        }
                    }));
            }
        }
        else
        {
            // Get the max players
            System.Collections.Generic.Dictionary<string, object> teamJson = ConfigData.GetConfigData<System.Collections.Generic.Dictionary<string, object>>("team", new System.Collections.Generic.Dictionary<string, object>());

            // If the config has no maxPlayers, the click does nothing.
            if (teamJson.ContainsKey("maxPlayers"))
            {
                int maxPlayers = System.Convert.ToInt32(teamJson["maxPlayers"]);

                if (TeamManager.ActiveTeam.Players.Count < maxPlayers)
                {
                    // Disable input to prevent players from spamming the button
                    MonoSingleton<MainMenuManager>.Instance.ToggleInput(false);
                    m_buySellButton.isEnabled = false;

                    // The team is saved first, and the transfer is tried only after the save
                    // succeeds.
                    StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam((isTeamSaveSuccessful) =>
                        {
                            if (isTeamSaveSuccessful)
                            {
                                StartCoroutine(MonoSingleton<TransferMarketManager>.Instance.TransferPlayer(m_player, (isSuccessful) =>
                                {
                                    if (isSuccessful)
                                    {
                                        CloseView();

                                        // Input and the button are turned back on in each outcome,
                                        // whether save or transfer succeeded or failed.
                                        MonoSingleton<MainMenuManager>.Instance.ToggleInput(true);
                                        m_buySellButton.isEnabled = true;
                                    }
                                    else
                                    {
                                        MonoSingleton<MainMenuManager>.Instance.ToggleInput(true);
                                        m_buySellButton.isEnabled = true;
                                    }
                                }));
                            }
                            else
                            {
                                MonoSingleton<MainMenuManager>.Instance.ToggleInput(true);
                                m_buySellButton.isEnabled = true;
                            }
                        }));
                }
                else
                {
                    GenericPopUpView.Show("You have reached the max team size of " + maxPlayers + " players", true);
                }
            }
        }
    }


    private void HandleBackButtonClicked()
    {
        CloseView();
    }


    /// <summary>
    /// StopAllCoroutines ends every coroutine started on this component, such as the price repeat
    /// loop and the preview load.
    /// </summary>
    private void CloseView()
    {
        NGUITools.SetActiveSelf(m_mainContainer, false);

        if (PlayerDetailViewDisplayed != null)
        {
            PlayerDetailViewDisplayed(false);
        }

        StopAllCoroutines();
    }


    private void HandleDecreasePriceButtonPressed(GameObject g, bool isPressed)
    {
        // Pressing sets the flag that keeps the loop running, and releasing clears it, so the loop
        // exits at its next check.
        m_priceButtonDown = isPressed;

        if (isPressed)
        {
            StartCoroutine(SetPlayerSalePrice(-m_incrementValue));
        }
        else
        {
            StopCoroutine(SetPlayerSalePrice(-m_incrementValue));
        }
    }


    private void HandleIncreasePriceButtonPressed(GameObject g, bool isPressed)
    {
        m_priceButtonDown = isPressed;

        if (isPressed)
        {
            StartCoroutine(SetPlayerSalePrice(m_incrementValue));
        }
        else
        {
            StopCoroutine(SetPlayerSalePrice(m_incrementValue));
        }
    }


    /// <summary>
    /// One step applies at once, then another every 0.1 seconds while the flag stays true. With an
    /// increment of 123, holding for about half a second adds roughly 600.
    /// </summary>
    private IEnumerator SetPlayerSalePrice(int value)
    {
        while (m_priceButtonDown)
        {
            // The lower bound of 0 stops the decrease button from making the price negative.
            m_playerSalePrice = Mathf.Clamp(m_playerSalePrice + value, 0, int.MaxValue);
            m_priceLabel.text = m_playerSalePrice.ToString("#,##0");

            SetValueToPriceDiffLabel();

            // Unlisted players keep "SELL", and the label switches between "DELIST" and "UPDATE"
            // only for listed players.
            if (m_player.Price != 0)
            {
                m_buySellButtonLabel.text = m_player.Price == m_playerSalePrice ? "DELIST" : "UPDATE";
            }

            yield return new WaitForSeconds(0.1f);
        }
    }


    /// <summary>
    /// The percentage is taken against the player's Value and rounded. A value of 10,000 reads
    /// "Increase of 25%" at 12,500 and "Decrease of 10%" at 9,000, and the label is hidden when the
    /// two are equal.
    /// </summary>
    private void SetValueToPriceDiffLabel()
    {
        if (m_playerSalePrice > m_player.Value)
        {
            if (!m_valueToPriceDiff.cachedGameObject.activeInHierarchy)
            {
                NGUITools.SetActiveSelf(m_valueToPriceDiff.cachedGameObject, true);
            }

            m_valueToPriceDiff.text = "Increase of " + Mathf.RoundToInt((float)(m_playerSalePrice - m_player.Value) / m_player.Value * 100f) + "%";
        }
        else if (m_playerSalePrice < m_player.Value)
        {
            if (!m_valueToPriceDiff.cachedGameObject.activeInHierarchy)
            {
                NGUITools.SetActiveSelf(m_valueToPriceDiff.cachedGameObject, true);
            }

            m_valueToPriceDiff.text = "Decrease of " + Mathf.RoundToInt((float)(m_player.Value - m_playerSalePrice) / m_player.Value * 100f) + "%";
        }
        else
        {
            NGUITools.SetActiveSelf(m_valueToPriceDiff.cachedGameObject, false);
        }
    }


    private void HandleNameChanged()
    {
        // An illegal name is ignored, and the player keeps its last legal name.
        if (!m_isBuying && IsInputtedPlayerNameLegal)
        {
            // The name is written straight onto the player, and nothing here saves the team.
            m_player.Name = m_name.value;

            // The name label is refreshed only if the fitness view has a view for this player.
            if (MonoSingleton<MainMenuManager>.Instance.FitnessView.GetPlayerView(m_player) != null)
            {
                MonoSingleton<MainMenuManager>.Instance.FitnessView.GetPlayerView(m_player).UpdatePlayerNameLabel();
            }
        }
    }


    /// <summary>
    /// Any screen change closes the panel, whichever screens are involved.
    /// </summary>
    private void HandleMainMenuScreenChanged(MainMenuManager.MainMenuScreens previousScreen, MainMenuManager.MainMenuScreens screenSelected)
    {
        CloseView();
    }
    #endregion
}
