/*
 * One row of the squad list. Init fills the labels, star fills and fitness color, and sets the
 * in-team slider to 1 if the player is in MatchDayPlayers. It also subscribes to the player's name
 * and price events. A player whose price is not 0 gets the slider forced to 0 and hidden, and an
 * "On Sale" label is shown in its place.
 */
using UnityEngine;

public class SquadEntryView : MonoBehaviour
{
	[SerializeField] UILabel m_name;
	[SerializeField] UILabel m_position;
	[SerializeField] UILabel m_age;
	[SerializeField] UILabel m_availability;
	[SerializeField] UISprite[] m_starSprites;
	[SerializeField] UIProgressBar m_inTeamToggle;
	[SerializeField] UIButton m_infoButton;
	[SerializeField] UISprite m_fitnessColorSprite;
	[SerializeField] Color[] m_fitnessColors;
	[SerializeField] Color outOfTeamSliderColor, inTeamSliderColor;
	[SerializeField] UIWidget m_widget;
	[SerializeField] GameObject m_newStatusGO;
	Player m_player;

	public UIProgressBar InTeamToggle                        { get { return m_inTeamToggle; } }
	public Player Player                                     { get { return m_player; } }
	/// <summary>
	/// Exact comparison: only a slider value of exactly 1 counts as in the team.
	/// </summary>
	public bool IsInTeam                                     { get { return m_inTeamToggle.value == 1.0f; } }

	void Start()
	{
		EventDelegate.Add( m_inTeamToggle.onChange, HandleInTeamToggleChanged );
		EventDelegate.Add( m_infoButton.onClick, HandleInfoButtonClicked );
	}

	void OnDestroy()
	{
		EventDelegate.Remove( m_inTeamToggle.onChange, HandleInTeamToggleChanged );
		EventDelegate.Remove( m_infoButton.onClick, HandleInfoButtonClicked );
		m_player.NameChanged -= HandlePlayerNameChanged;
		m_player.PriceChanged -= HandlePlayerPriceChange;
	}

	public void Init( Player p, Transform mainMenuAreaTrans )
	{
		m_player = p;
		m_name.text = p.Name;
		// Shows only the first character of the position's enum name.
		m_position.text = p.Position.ToString().Substring(0, 1);
		m_age.text = p.Age.ToString();
		m_inTeamToggle.value = TeamManager.ActiveTeam.MatchDayPlayers.Contains( p ) ? 1.0f : 0.0f;

		SetSkillStars( p );
		// Uses the fitness state's enum value as the index, so m_fitnessColors needs an entry for
		// each state.
		m_fitnessColorSprite.color = m_fitnessColors[(int)p.CurrentFitnessState];

		m_player.NameChanged += HandlePlayerNameChanged;
		m_player.PriceChanged += HandlePlayerPriceChange;

		NGUITools.SetActiveSelf( m_newStatusGO, p.JustBought );
	}

	void SetSkillStars( Player p )
	{
		// Each star covers 20 skill points. For skill 47, stars 0 and 1 get 20 points (fill 1.0),
		// star 2 gets 7 (0.35) and star 3 gets 0.
		for( int i = 0 ; i < m_starSprites.Length ; ++i )
		{
			int fillAmount = ( (int)p.Skill ) - i * 20;

			if( fillAmount > 20 )
			{
				fillAmount = 20;
			}
			else if( fillAmount <= 0 )
			{
				fillAmount = 0;
			}

			float prog = fillAmount / 20.0f;
			
			m_starSprites[i].fillAmount = prog;
		}
	}

	void HandleInTeamToggleChanged()
	{
		SetInTeamToggle();
	}

	void SetInTeamToggle()
	{
		// A price of 0 keeps the slider usable and colors its background by state. Any other price
		// clears and hides the slider.
		if( m_player.Price == 0 )
		{
			m_inTeamToggle.backgroundWidget.color = m_inTeamToggle.value == 1.0f ? inTeamSliderColor : outOfTeamSliderColor;
			NGUITools.SetActiveSelf(m_inTeamToggle.gameObject, true);
			NGUITools.SetActiveSelf(m_availability.cachedGameObject, false);
		}
		else {
			m_inTeamToggle.value = 0;
			NGUITools.SetActiveSelf(m_inTeamToggle.gameObject, false);
			NGUITools.SetActiveSelf(m_availability.cachedGameObject, true);
			m_availability.text = "On Sale";
		}
	}

	void HandleInfoButtonClicked()
	{
		// Opens the shared player detail view for this row's player.
		MonoSingleton<PlayerDetailView>.Instance.Init( m_player, false );
	}

	void HandlePlayerNameChanged( string name )
	{
		m_name.text = name;
	}

	void HandlePlayerPriceChange( int price )
	{
		// A price change re-runs the same check, so a row can switch to or from "On Sale" while
		// shown.
		SetInTeamToggle();
	}
}
