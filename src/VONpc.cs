/*
 * Server data for one NPC; its template id is npc_id, and a null cooldown_expires_delta counts as
 * no cooldown.
 */
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

#region

using System;

#endregion

[Serializable]
[JsonObject]
public class VONpc : VOParkObject
{
	public VONpc()
	{
	}

	public override int TemplateId
	{
		get { return npc_id; }
	}

	public int npc_id { get; set; }
	
	public int? cooldown_expires_delta { get; set; }
}
