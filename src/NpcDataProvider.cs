/*
 * Holds an NPC's template and server data and drives its use cycle. Using the NPC, from the
 * context menu or the pin, plays the special animation and sound, hides the pin, disables the menu
 * button and asks NpcManager to send the use action. The cooldown is counted down on each game
 * tick and replaced by NpcMessage values from the server. In the own park, once the cooldown is
 * null or at most zero, the pin and menu button return.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Npcs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using Time = UnityEngine.Time;
using GalsaNia.Quatatia.Games.ZooMobile;

public class NpcDataProvider : ParkObjectDataProvider<VONpcTemplate, VONpc>, IContextMenuButtonProvider, IPinActionHandler
{
	private readonly IMessageBus bus;

	private readonly PinModule pin;

	private readonly ISoundManager soundManager;

	private bool activateMenuButton;

	/// <summary>
	/// Time.time of the last tick, used to measure the seconds between ticks.
	/// </summary>
	private float timer;
	
	public NpcDataProvider(GameEntity owner, VONpcTemplate template, VONpc data, GameEntityType type, ExecutionBatchManager executionBatchManager)
		: base(owner, template, data, type, executionBatchManager)
	{
		this.template = template;
		Owner = owner;
		
		// The PinModule exists only in the own park, where NpcFactory adds it before this
		// provider.
		if (ZooMobileParkManager.InOwnPark)
		{
			Owner.GetModule<PinModule>().SetOffset(0, -30);
		}
		soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
		bus = ServiceLocator.Instance.GetService<IMessageBus>();
		bus.Subscribe<GameTickMessage>(OnGameTick);
		bus.Subscribe<NpcMessage>(OnNpcMessage);

		if (ZooMobileParkManager.InOwnPark)
		{
			pin = Owner.GetModule<PinModule>();	
		}

		timer = Time.time;
	}

	public string Ani { get; set; }

	public override void CommitEntityRemoval()
	{
		ServiceLocator.Instance.GetService<NpcManager>().Remove(data);
	}

	public void CommitPinAction(string pinName)
	{
		Use();
	}

	public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
	{
		var contextMenuBaseButtonConfigs = new List<ContextMenuBaseButtonConfig>
		        {
		            new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_encobject_inventory"),
		            new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, ""),
		            new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "")
		        };
		return contextMenuBaseButtonConfigs;
	}

	public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
	{
		// The current activateMenuButton value is passed each time the menu asks, so the button
		// reflects the cooldown state at that moment.
		yield return new ContextMenuButtonConfig(string.Empty, "npcStar", OnClickUseButton, activateMenuButton, Loca.Get("tt_context_menu_npc_use"));
	}

	public override string GetName()
	{
		return Loca.Get("npc_" + template.Skin + "_name");
	}

	public void OnShowReward(Dictionary<string, object> rewards)
	{
		Cell cell = pin.GetPinCell();

		foreach (KeyValuePair<string, object> pair in rewards)
		{
			switch (pair.Key)
			{
				// xp and money become gain effects with the parsed integer amount; any other type
				// is shown as text at the pin's cell.
				case "xp":
					bus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.XpGainEffect)
					{
						Amount = int.Parse(pair.Value.ToString()),
						GameCell = cell
					});
					break;
				case "money":
					bus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.MoneyGainEffect)
					{
						Amount = int.Parse(pair.Value.ToString()),
						GameCell = cell
					});
					break;
				default:
					bus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.RewardText)
					{
						Text = pair.Value.ToString(),
						GameCell = cell
					});
					break;
			}
		}
	}

	public void SetData(VONpc set)
	{
		data = set;
		CheckCooldown();
	}

	private void CheckCooldown()
	{
		// Outside the own park, the button state is left unchanged when the cooldown has run out.
		if (Data.cooldown_expires_delta == null || Data.cooldown_expires_delta <= 0)
		{
			if (ZooMobileParkManager.InOwnPark)
			{
				activateMenuButton = true;
				pin.ShowPin("npcStar");
			}
				
		}
		else
		{
			activateMenuButton = false;
		}
	}

	private void OnClickUseButton(ContextMenuButton button)
	{
		Use();
	}

	private void OnGameTick(GameTickMessage obj)
	{
		float time = Time.time;
		float deltaTime = time - timer;
		
		if (Data.cooldown_expires_delta != null && Data.cooldown_expires_delta > 0)
		{
			// Example: ticks 1.6 seconds apart subtract RoundToInt(1.6) = 2, taking a cooldown of
			// 10 to 8. The value can drop below zero, which CheckCooldown treats as expired.
			Data.cooldown_expires_delta = Data.cooldown_expires_delta - Mathf.RoundToInt(deltaTime);
		}
		
		CheckCooldown();
		if (string.IsNullOrEmpty(Ani))
		{
			
			// Random.Range with int bounds returns 1 to 999, of which 99 values are multiples of
			// 10. So an empty animation becomes idle with a chance of about one in ten per tick.
			Ani = UnityEngine.Random.Range(1, 1000) % 10 == 0 ? "idle" : string.Empty;
		}
		timer = time;
	}

	private void OnNpcMessage(NpcMessage obj)
	{
		// Only the provider for the NPC with this id takes the cooldown; a null value clears it.
		if (obj.Id == data.id)
		{
			data.cooldown_expires_delta = obj.Cooldown;
			CheckCooldown();
		}
	}

	private void Use()
	{
		Ani = "special";
        soundManager.PlaySound(template.Skin + "_sound");
        pin.HidePin("npcStar");
		activateMenuButton = false;
		// Trigger queues this entity and the use action; the rewards and new cooldown arrive later
		// through NpcManager.
		ServiceLocator.Instance.GetService<NpcManager>().Trigger(Owner);
	}
}
