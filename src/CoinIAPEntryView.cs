using UnityEngine;

public class CoinIAPEntryView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_title;
	[SerializeField]
	private UILabel m_price;
	[SerializeField]
	private UILabel m_description;
	/// <summary>
	/// Set only in the inspector; Init never changes it.
	/// </summary>
	[SerializeField]
	private string m_bundleID;

	public string BundleID
	{
		get { return m_bundleID; }
	}

	/// <summary>
	/// Initializes this item with specific IAP data.
	/// </summary>
	/// <param name="coinIAPData">Coin IAP data.</param>
	public void Init(ShopView.CoinIAPData coinIAPData)
	{
		m_title.text = coinIAPData.m_title;
		m_description.text = coinIAPData.m_description;
		// For example, a diamond price of 50 shows "50 Diamonds".
		m_price.text = coinIAPData.m_diamondPrice.ToString() + " Diamonds";
	}
}
