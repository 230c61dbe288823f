/*
 * Holds a football player record stored as a Parse object. Persisted values are read and written
 * through GetProperty and SetProperty under each accessor's own property name, with the stored key
 * given by its ParseFieldName attribute. Enum values are stored as their names and parsed back on
 * read. The Name and Price setters notify optional callbacks after writing. JustBought and
 * SkillBeforeMatch live only in memory.
 */
using UnityEngine;
using System;
using Parse;

[ParseClassName("Player")]
public class Player : ParseObject
{
	public enum PlayerPosition
	{
		Attack,
		Midfield,
		Defence,
		Goalkeeper
	}

	public enum SpecialStatus
	{
		None,
		ViceCaptain,
		Captain
	}

	public enum FitnessState
	{
		ExtremelyTired,
		Tired,
		OK,
		Fit,
		InForm
	}

	public bool JustBought {get;set;}

	[ParseFieldName("fitness")]
	public FitnessState CurrentFitnessState
	{
		get
		{
			// Enum.Parse turns the stored name back into the enum value.
			return (FitnessState)Enum.Parse(typeof(FitnessState), GetProperty<string>("CurrentFitnessState"));
		}
		set
		{
			// Out-of-range values are clamped to the enum's index range before being stored by
			// name. For example, (FitnessState)7 is stored as InForm and −1 as ExtremelyTired.
			SetProperty<string>(((FitnessState)Mathf.Clamp((int)value,0, Enum.GetNames(typeof(FitnessState)).Length -1)).ToString() , "CurrentFitnessState");
		}
	}

	[ParseFieldName("timeWhenFullyFit")]
	public DateTime TimeWhenFullyFit
	{
		get
		{
			return GetProperty<DateTime>("TimeWhenFullyFit");
		}

		set
		{
			SetProperty<DateTime>(value, "TimeWhenFullyFit");
		}
	}
	public int NumLevelsTillFullyFit
	{
		get
		{
			// Counts the steps left to InForm, the last state. For example, Tired (index 1) gives
			// 5 − 1 − 1 = 3.
			return Enum.GetNames(typeof(FitnessState)).Length - 1 - (int)CurrentFitnessState;
		}
	}

	public Action<string> NameChanged{get;set;}
	[ParseFieldName("name")]
	public string Name
	{
		get
		{
			return GetProperty<string>("Name");
		}
		set
		{
			SetProperty<string>(value, "Name");
			// The callback fires after the value is stored and receives the new name.
			if(NameChanged != null)
			{
				NameChanged(value);
			}
		}
	}

	[ParseFieldName("teamIndex")]
	public int TeamIndex
	{
		get
		{
			return GetProperty<int>("TeamIndex");
		}
		set
		{
			SetProperty<int>(value, "TeamIndex");
		}
	}

	[ParseFieldName("playerModelID")]
	public string PlayerModelID
	{
		get
		{
			return GetProperty<string>("PlayerModelID");
		}
	}

	/// <summary>
	/// Kept only in memory and not saved to Parse.
	/// </summary>
	float m_skillBeforeMatch;
	public float SkillBeforeMatch
	{
		get
		{
			return m_skillBeforeMatch;
		}
		set
		{
			m_skillBeforeMatch = value;
		}
	}
	
	[ParseFieldName("skill")]
	public float Skill
	{
		get
		{
			return GetProperty<float>("Skill");
		}
	}

	[ParseFieldName("potential")]
	public int Potential
	{
		get
		{
			return GetProperty<int>("Potential");
		}
	}

	[ParseFieldName("age")]
	public int Age
	{
		get
		{
			return GetProperty<int>("Age");
		}
	}

	[ParseFieldName("position")]
	public PlayerPosition Position
	{
		get
		{
			return (PlayerPosition)Enum.Parse(typeof(PlayerPosition), GetProperty<string>("Position"));
		}
	}

	[ParseFieldName("specialStatus")]
	public SpecialStatus CurrentSpecialStatus
	{
		get
		{
			return (SpecialStatus) Enum.Parse(typeof (SpecialStatus), GetProperty<string>("CurrentSpecialStatus"));
		}

		set
		{
			SetProperty<string>(value.ToString(), "CurrentSpecialStatus");
		}
	}

	[ParseFieldName("currency")]
	public string Currency
	{
		get
		{
			return GetProperty<string>("Currency");
		}
		set
		{
			SetProperty<string>(value, "Currency");
		}
	}

	public Action<int> PriceChanged{get;set;}
	[ParseFieldName("price")]
	public int Price
	{
		get
		{
			return GetProperty<int>("Price");
		}
		set
		{
			// Negative prices are stored as 0, and the callback receives the clamped value.
			int price = Mathf.Clamp(value, 0, int.MaxValue);
			SetProperty<int>(price, "Price");
			if(PriceChanged != null)
			{
				PriceChanged(price);
			}
		}
	}

	[ParseFieldName("value")]
	public int Value
	{
		get
		{
			return GetProperty<int>("Value");
		}
	}

	[ParseFieldName("history")]
	public ParseObject History
	{
		get
		{
			return GetProperty<ParseObject>("History");
		}
	}
	public override string ToString ()
	{
		return string.Format ("[Player: Name={0}, Skill={1}, Potential={2}, Fitness={3}, Age={4}, Position={5}, Price={6}]", Name, Skill, Potential, CurrentFitnessState, Age, Position, Price);
	}
}
