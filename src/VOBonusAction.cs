using System;
using System.Collections.Generic;
using GalsaNia.Core.Utils;

/// <summary>
/// Value object containing all relevant info about the daily bonus.
/// </summary>
[Serializable]
[Newtonsoft.Json.JsonObject]
public class VOBonusAction
{
	/// <summary>
	/// Constructs a new VOBonusAction.
	/// </summary>
	public VOBonusAction()
	{
	}
	
	/// <summary>
	/// The ids of all cards.
	/// </summary>
	public List<int> Cards
	{
		// Card ids; holds null until assigned or deserialized.
		get;
		set;
	}
	
	/// <summary>
	/// The amount of coins.
	/// </summary>
	public int Coins
	{
		get;
		set;
	}

	/// <summary>
	/// The name of the bonus action.
	/// </summary>
	public string Name
	{
		get;
		set;
	}
}
