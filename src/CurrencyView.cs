/*
 * Keeps a label showing the active team's coin or diamond count, as chosen by m_currencyType in
 * the Inspector. Start subscribes to the team-loaded event and to the one change event for that
 * currency, and fills the label right away. Each change rewrites the label and briefly pulses the
 * object's scale. OnDestroy unsubscribes from the same pair.
 */
using UnityEngine;

public class CurrencyView : MonoBehaviour
{
    public enum CurrencyType
    {
        Coins,
        Diamonds
    }

    [SerializeField] private UILabel m_unitsOfCurrency;
    [SerializeField] private CurrencyType m_currencyType;

    private GameObject m_cachedGO;

    private void Awake()
    {
        m_cachedGO = gameObject;
    }

    private void Start()
    {
        // With either manager uninitialized nothing is subscribed and the label keeps its
        // serialized text.
        if (ParseManager.IsInitialized && TeamManager.IsInitialized)
        {
            TeamManager.Instance.TeamLoaded += HandleTeamLoaded;

            if (m_currencyType == CurrencyType.Coins)
            {
                TeamManager.ActiveTeam.NumberOfCoinsChanged += HandleNumberOfCoinsChanged;
            }
            else
            {
                TeamManager.ActiveTeam.NumberOfDiamondsChanged += HandleNumberOfDiamondsChanged;
            }

            m_unitsOfCurrency.text = m_currencyType == CurrencyType.Coins ? TeamManager.ActiveTeam.Coins.ToString()
                : TeamManager.ActiveTeam.Diamonds.ToString();
        }
    }

    private void OnDestroy()
    {
        // Repeats Start's check and currency branch so that only the handlers Start added are
        // removed.
        if (ParseManager.IsInitialized && TeamManager.IsInitialized)
        {
            TeamManager.Instance.TeamLoaded -= HandleTeamLoaded;

            if (m_currencyType == CurrencyType.Coins)
            {
                TeamManager.ActiveTeam.NumberOfCoinsChanged -= HandleNumberOfCoinsChanged;
            }
            else
            {
                TeamManager.ActiveTeam.NumberOfDiamondsChanged -= HandleNumberOfDiamondsChanged;
            }
        }
    }

    private void HandleNumberOfCoinsChanged(int coins)
    {
        m_unitsOfCurrency.text = coins.ToString();
        PulseCurrencyViewScale();
    }

    private void HandleNumberOfDiamondsChanged(int diamonds)
    {
        m_unitsOfCurrency.text = diamonds.ToString();
        PulseCurrencyViewScale();
    }

    private void PulseCurrencyViewScale()
    {
        // Scales up to 1.5 over 0.1 s; when that finishes, a second tween returns it to 1 over
        // another 0.1 s.
        var tween = TweenScale.Begin(m_cachedGO, 0.1f, new Vector3(1.5f, 1.5f, 1.5f));
        // Set replaces any callback left from an earlier pulse rather than adding another.
        EventDelegate.Set(tween.onFinished, () => TweenScale.Begin(m_cachedGO, 0.1f, Vector3.one));
    }

    private void HandleTeamLoaded()
    {
        m_unitsOfCurrency.text = m_currencyType == CurrencyType.Coins ? TeamManager.ActiveTeam.Coins.ToString()
        : TeamManager.ActiveTeam.Diamonds.ToString();
    }
}
