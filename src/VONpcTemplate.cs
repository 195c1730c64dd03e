/*
 * NPC template whose Skin reads and writes the inherited game_object_type, which is used for
 * sprite, sound and name keys.
 */
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

#region

using System;

#endregion

[Serializable]
[JsonObject]
public class VONpcTemplate : VOParkObjectTemplate
{
	public VONpcTemplate()
	{
	}

	public string Skin
	{
		get { return game_object_type; }
		set { game_object_type = value; }
	}
}
