using UnityEngine;

/**
 * @file TransferMarketPlayerEntryView.cs
 */

/**
 * @brief Represents each entry for the list of players in the transfer market
 */
public class TransferMarketPlayerEntryView : MonoBehaviour
{
    /**
     * @brief Displays the name of the player
     */
    [SerializeField] UILabel    m_name;
    /**
     * @brief Displays the position of the player
     */
    [SerializeField] UILabel    m_position;
    /**
     * @brief Displays the age of the player
     */
    [SerializeField] UILabel    m_age;
    /**
     * @brief Displays the price of the player
     */
    [SerializeField] UILabel    m_price;
    /**
     * @brief Button on the right of the transfer market entry, allows user to look at player more closely and potentially earn them 
     */
    [SerializeField] UIButton   m_buyButton;
    /**
     * @brief Sprite behind action button [Buy, trade]
     */
    [SerializeField] UISprite   m_actionButtonSprite;
    /**
     * @brief Sprite indicating whether this player costs coins or diamonds
     */
    [SerializeField] UISprite   m_currencySymbolSprite;
    /**
     * @brief The sprites indicating the skill stars
     */
    [SerializeField] UISprite[] m_starSprites;
    /**
     * @brief The player that this entry represents
     */
    Player      m_player;
    /**
     * @brief Colour of the action button when the player is affordable
     */
    [SerializeField]
    Color       m_buyColor = Color.white;

    /**  @brief The players cached by this player entry */
    public Player Player 
    {
        get { return m_player; }
    }

    #region UNITY_FUNCS
    void Start()
    {
        EventDelegate.Add(m_buyButton.onClick, HandleBuyButtonClicked);
    }
    void OnDestroy()
    {
        EventDelegate.Remove(m_buyButton.onClick, HandleBuyButtonClicked);
    }
    #endregion

    #region EVENT_HANDLERS
    /**
     * @brief Called when the buy button is clicked [Registered to callback in Start()]
     */
    private void HandleBuyButtonClicked()
    {
        // An entry that was never initialised opens no detail view.
        if(m_player != null)
            MonoSingleton<PlayerDetailView>.Instance.Init(m_player, true);
    }
    #endregion
    /**
     * @brief Initialise the transfer market entry view with the appropriate player data
     * @param p The player with the data for initialising this transfer market entry view
     */
    public void Init(Player p)
    {
        m_player            = p;
        m_name.text         = p.Name;
        // Shows only the first letter of the position's enum name.
        m_position.text     = p.Position.ToString().Substring(0, 1);
        SetSkillStars(p);

        m_age.text      = p.Age.ToString();
        // Set the currency type for this player
        if (p.Currency != null && p.Currency != string.Empty)
            m_currencySymbolSprite.spriteName = p.Currency == "diamonds" ? "Diamond" : "Coins" ;

        // If the player is a scout transfer then show the price, otherwise, show the value
        m_price.text    = p.Price != 0 ? p.Price.ToString() : p.Value.ToString();

        if (m_buyButton != null && p != null)
        {
            m_buyButton.isEnabled   = true;
            SetBuyButtonColor();
        }
    }
    /**
     * @brief Clears the name, position, age and price labels
     */
    public void Clear()
    {
        // Stars, currency sprite and the cached player are left unchanged.
        m_name.text         = string.Empty;
        m_position.text     = string.Empty;
        m_age.text          = string.Empty;
        m_price.text        = string.Empty;
    }
    /**
     * @brief Sets the sprites representing the skill stars in the player view
     * @param p The player to base the stars on
     */
    private void SetSkillStars(Player p)
    {
        for(int i=0; i<m_starSprites.Length; i++)
        {
            // Each star covers 20 skill points. Skill 47 gives stars of 1, 1, 0.35, 0, ...
            int tempValue = (int)p.Skill - (i * 20);
            if (tempValue > 20)
                tempValue = 20;
            else if (tempValue <= 0)
                tempValue = 0;

            float percFull = tempValue / 20f;

            m_starSprites[i].fillAmount = percFull;
        }
    }
    /**
     * @brief Sets the colour of the action button
     */
    public void SetBuyButtonColor()
    {
        // Check to see if the active team can afford this player
        int activeTeamBalance = m_player.Currency == "diamonds" ? TeamManager.ActiveTeam.Diamonds : TeamManager.ActiveTeam.Coins;

        // Compares against Price only. When Price is 0, any non-negative balance counts as
        // affordable. Any currency other than "diamonds", including null, is checked against
        // coins.
        if (activeTeamBalance >= m_player.Price)
        {
            m_buyButton.defaultColor = m_buyColor;
            m_actionButtonSprite.color = m_buyColor;
        }
        else
        {
            m_buyButton.defaultColor = Color.red;
            m_actionButtonSprite.color = Color.red;
        }
    }
}
