/*
 * Builds a name-to-transform table of look targets and an array of the same names for a popup. The
 * table holds a "NONE" entry with a null transform, the serialized ball and goalkeeper, and the
 * head bone of every MatchPlayer under the MatchChanceManager. GetTarget and GetPopupIndex resolve
 * names against that table.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LookTarget
{
	public string name;
	public Transform transform;
}

public class LookTargetList : MonoBehaviour
{
	[SerializeField]
	protected LookTarget _ball;
	[SerializeField]
	protected LookTarget _goalkeeper;
	
	protected Dictionary<string, Transform> _list = new Dictionary<string, Transform>();
	protected string[] _listPopup;
	
	public Dictionary<string, Transform> list
	{
		get { return _list; }
	}
	
	public string[] listPopup
	{
		get { return _listPopup; }
	}
	
	
	void PopulateList()
	{
		MatchPlayer[] players = MatchChanceManager.Instance.gameObject.GetComponentsInChildren<MatchPlayer>();
		int len = players.Length;

		// The table is rebuilt on each call. Add throws on a repeated name, for example two
		// players with the same name, or a player named like the ball.
		_list = new Dictionary<string, Transform>();
		_list.Add("NONE", null);
		
		_list.Add(_ball.name, _ball.transform);
		_list.Add(_goalkeeper.name, _goalkeeper.transform);
		for (int i = 0; i < len; ++i)
		{
			MatchPlayer player = players[i];
			_list.Add(player.name, player.HeadBone.transform);
		}
		
		_listPopup = new string[_list.Keys.Count];
		_list.Keys.CopyTo(_listPopup, 0);
	}
	
	public Transform GetTarget(string key)
	{
		if (_list.ContainsKey(key))
			return _list[key];
		
		return null;
	}
	
	public int GetPopupIndex(string key)
	{
		if (key != null)
		{
			if (_list.ContainsKey(key))
			{
				int len = _listPopup.Length;
				for (int i = 0; i < len; ++i)
				{
					if (_listPopup[i] == key)
						return i;
				}
			}
		}
		
		// A null key or a key not in the table returns index 0.
		return 0;
	}
}
