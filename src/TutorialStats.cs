/// <summary>
/// The tutorial chance's running tally: the attempts allowed this round, shots taken, goals,
/// misses, the current run of goals and the best run.
/// </summary>
public struct TutorialStats
{
	public int maxAttempts;
	public int goalsAttempted;
	public int goalsScored;
	public int goalsMissed;
	public int goalsChain;
	public int goalsChainBest;
}
