/// <summary>
/// One sample of a sampled curve: the arc length travelled from its start and the curve
/// parameter reached there.
/// </summary>
public struct CurveDataPoint
{
	public float m_distance;
	public float m_progression;
}
