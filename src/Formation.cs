/// <summary>
/// A team shape: how many outfield players stand in defence, midfield and attack, as a formation
/// name such as "4-4-2" gives them (see Team.Formations).
/// </summary>
public class Formation
{
	public string name;
	public int defenders;
	public int midfielders;
	public int forwards;
}
