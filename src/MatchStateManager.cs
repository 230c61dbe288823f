/*
 * Singleton that builds a deck of match chance cards for the active and passive teams. Awake reads
 * the counts from config and sizes the deck, and Start fetches both teams. ResolveMatch then
 * splits the chances by midfield skill difference, assigns difficulty tiers by comparing forwards
 * against defence, passes the deck to the score simulator and shuffles it. Cards are then dealt
 * one by one through a single shared index.
 */
using UnityEngine;
using System.Collections.Generic;


public class MatchStateManager : MonoSingleton<MatchStateManager>
{   
    //READ FROM FILE:
    [SerializeField]
    private MatchStateTeamView m_activeTeamView;

    [SerializeField]
    private MatchStateTeamView m_passiveTeamView;

    /// <summary>
    /// Size of the card array; slots beyond the allocated chances stay cleared, with a null team
    /// and tier 0.
    /// </summary>
    private int m_numOfCards;
    private int m_numOfChances;
    private int m_numOfDifficultyTiers;
    /// <summary>
    /// Lower bound on each team's chance count; the upper bound is the total minus this value.
    /// </summary>
    private int m_minNumOfChances;
    

    private int m_activeNumChances;
    public int ActiveNumChances
    {
        get { return m_activeNumChances;}
    }
    private int m_passiveNumChances;
    /// <summary>
    /// Midfield skill difference needed per extra chance moved between teams.
    /// </summary>
    private int m_midfieldWinStep;

    public int NumOfDifficultyTiers
    {
        get { return m_numOfDifficultyTiers; }
    }

    public int NumOfCards
    {
        get { return m_numOfCards; }
    }

    /// <summary>
    /// Positive when the active team has the larger midfield total.
    /// </summary>
    public float MidfieldDifference
    {
        get { return m_activeTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield) - m_passiveTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield); }
    }

    private int m_matchChanceCardIndex;
    private MatchChanceCard[] m_matchChanceCards;

    private Team m_activeTeam;
    private Team m_passiveTeam;

    public struct MatchChanceCard
    {
        public Team m_affectedTeam;
        public int m_difficultyIndex;

        public MatchChanceCard(Team affectedTeam, int difficultyIndex)
        {
            m_affectedTeam = affectedTeam;
            m_difficultyIndex = difficultyIndex;
        }
    };

    private void Awake()
    {
        MonoSingleton<MatchStateManager>.Instance = this;

        SetConfigValues();

        // Sized after SetConfigValues so that the configured card count is used.
        m_matchChanceCards = new MatchChanceCard[m_numOfCards];
    }

    void Start()
    {
        m_activeTeam = TeamManager.ActiveTeam;

        // In MatchChanceScene the passive team is read directly and the match is resolved at once.
        // Elsewhere it is loaded asynchronously, and only the team views are set up on success.
        if (Application.loadedLevelName == "MatchChanceScene")
        {
            m_passiveTeam = TeamManager.PassiveTeam;
        }
        else
        {
            StartCoroutine(MonoSingleton<TeamManager>.Instance.LoadPassiveTeam((bool isSuccessful, Team team) =>
           {
               if (isSuccessful)
               {
                   m_passiveTeam = team;

                   InitTeamViews();
               }
           }));
        }

        if (Application.loadedLevelName == "MatchChanceScene")
        {
            ResolveMatch();
        }
    }

    private void SetConfigValues()
    {
        // Without the config singleton (Awake order is not fixed) every setting takes its default.
        Dictionary<string, object> sceneConfig = new Dictionary<string, object>();
        if (MonoSingleton<ConfigData>.IsInitialized)
        {
            sceneConfig = ConfigData.GetConfigData<Dictionary<string, object>>("matchSimClient", new Dictionary<string, object>());
        }
        m_numOfCards = ConfigData.GetValue<int>(sceneConfig, "NumberOfCards", 20);
        m_numOfChances = ConfigData.GetValue<int>(sceneConfig, "NumberOfChances", 10);
        m_minNumOfChances = ConfigData.GetValue<int>(sceneConfig, "MinNumberOfChances", 2);
        m_numOfDifficultyTiers = ConfigData.GetValue<int>(sceneConfig, "NumberOfDifficultyTiers", 5);
        m_midfieldWinStep = ConfigData.GetValue<int>(sceneConfig, "MidfieldWinStep", 20);
    }

    private void InitTeamViews()
    {
        if(m_activeTeamView != null)
        {
            m_activeTeamView.Init(m_activeTeam);
        }

        if(m_passiveTeamView != null)
        {
            m_passiveTeamView.Init(m_passiveTeam);
        }
    }

    public void ResolveMatch()
    {
        m_matchChanceCardIndex = 0;
        // Integer halves, e.g. 10 gives 5 each; an odd total drops one chance.
        m_activeNumChances = m_numOfChances / 2;
        m_passiveNumChances = m_numOfChances / 2;

        // The deck is reused across calls, so old cards are cleared first.
        System.Array.Clear(m_matchChanceCards, 0, m_matchChanceCards.Length);

        // Must run before the tier allocation, which reads the adjusted counts.
        AllocateNumOfTeamChances();

        //Distribute the cards between the teams. Each team will have an equal amount of cards part of Tier one, two ...
        AllocateDifficultyOfChances(m_activeTeam, m_activeNumChances);
        AllocateDifficultyOfChances(m_passiveTeam, m_passiveNumChances);

        // The simulator sees the cards in allocation order, before the shuffle.
        if (MonoSingleton<MatchStateSimulator>.IsInitialized)
        {
            MonoSingleton<MatchStateSimulator>.Instance.SimulateScore(m_matchChanceCards, m_activeTeam, m_passiveTeam);
        }

        //Shuffle the cards for a random loop up order.
        ArrayShuffle.Shuffle(m_matchChanceCards);

        // AddMatchChanceCard advanced the index while filling the deck, so it is reset here and
        // draws start at the first shuffled card.
        m_matchChanceCardIndex = 0;
    }

    private void AllocateNumOfTeamChances()
    {
        // Casts before dividing, so the result truncates, e.g. a difference of 45 or -45 with step
        // 20 gives 2 cards moved.
        int midfieldCardsDifference = Mathf.Clamp(Mathf.Abs((int)MidfieldDifference / m_midfieldWinStep), 0, m_numOfChances);

        // With the defaults (10 chances, minimum 2), moving 2 gives active 7 and passive 3; a move
        // of 10 is clamped to 8 and 2.
        if (MidfieldDifference > 0)
        {
            //active team won. Give them more cards, and take cards off the other team
            m_activeNumChances = Mathf.Clamp(m_activeNumChances + midfieldCardsDifference, m_minNumOfChances, m_numOfChances - m_minNumOfChances);
            m_passiveNumChances = Mathf.Clamp(m_passiveNumChances - midfieldCardsDifference, m_minNumOfChances, m_numOfChances - m_minNumOfChances);
        }
        else if (MidfieldDifference == 0)
        {
            print("Midfields DRAW");
            //DRAW!
        }
        else
        {
            //passive team won. Give them more cards, and take cards off the other team
            m_activeNumChances = Mathf.Clamp(m_activeNumChances - midfieldCardsDifference, m_minNumOfChances, m_numOfChances - m_minNumOfChances);
            // Mirror of the active-wins branch, using the same bounds.
            m_passiveNumChances = Mathf.Clamp(m_passiveNumChances + midfieldCardsDifference, m_minNumOfChances, m_numOfChances - m_minNumOfChances);
        }

    }

    /// <summary>
    /// Deals numOfChances cards to the team, cycling through the tiers.
    /// </summary>
    private void AllocateDifficultyOfChances(Team affectedTeam, int numOfChances)
    {
        Team opponentTeam = (affectedTeam == m_activeTeam) ? m_passiveTeam : m_activeTeam;
        int maxNumOfTiers = m_numOfDifficultyTiers - 1;
        float forwardDefenseDifference = affectedTeam.TotalSkillInFormationArea(Team.FormationArea.Forward) - opponentTeam.TotalSkillInFormationArea(Team.FormationArea.Defence);
        // A positive forward-vs-defence difference starts at tier 0 and counts up; otherwise it
        // starts at the top tier and counts down. With 5 tiers and 7 chances this gives
        // 0,1,2,3,4,0,1 or 4,3,2,1,0,4,3.
        int currentDifficultyIndex = forwardDefenseDifference > 0 ? 0 : maxNumOfTiers;

        for (int i = 0; i < numOfChances; ++i)
        {
            AddMatchChanceCard(new MatchChanceCard(affectedTeam, Mathf.Clamp(currentDifficultyIndex, 0, m_numOfDifficultyTiers - 1)));

            if(forwardDefenseDifference > 0)
            {
                currentDifficultyIndex++;
            }
            else
            {
                currentDifficultyIndex--;
            }

            // Wraps the index so it cycles instead of leaving the tier range.
            if (forwardDefenseDifference > 0 && currentDifficultyIndex == m_numOfDifficultyTiers)
                currentDifficultyIndex = 0;
            else if (forwardDefenseDifference <= 0 && currentDifficultyIndex < 0)
                currentDifficultyIndex = maxNumOfTiers;
        }
    }

    private void AddMatchChanceCard(MatchChanceCard matchChanceCard)
    {
        // Writing more cards than NumOfCards throws IndexOutOfRangeException.
        m_matchChanceCards[m_matchChanceCardIndex] = matchChanceCard;
        ++m_matchChanceCardIndex;
    }

    public MatchChanceCard DrawMatchChanceCard()
    {
        // Each draw advances the shared index, so drawing past the last card throws.
        MatchChanceCard card = m_matchChanceCards[m_matchChanceCardIndex];

        ++m_matchChanceCardIndex;

        return card;
    }

    public MatchChanceCard GetDrawnMatchCard()
    {
        // Returns the most recently drawn card; with no draw since ResolveMatch, the index is -1
        // and this throws.
        return m_matchChanceCards[m_matchChanceCardIndex -1];
    }
}
