/*
 * Shows an animal card's rarity, breeding chance, favored-by icon and up to three habitat icons,
 * each with a tooltip. Setting Card swaps a card-part wrapper for the card it redeems, then calls
 * Refresh. Refresh hides the whole object for a null or non-animal card. Otherwise it fills each
 * assigned widget and skips any that are left unassigned. Tooltips are found or created on first
 * use and cached in private fields, so later refreshes only change their text.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class AnimalInfoComponent : MonoBehaviour
	{
		public UILabel Rarity;

		public UILabel Breeding;

		public UISprite Favored;

		public UISprite Type1;

		public UISprite Type2;

		public UISprite Type3;

		private ToolTip RarityToolTip;

		private ToolTip BreedingToolTip;

		private ToolTip FavoredToolTip;

		private ToolTip EncToolTip_1;

		private ToolTip EncToolTip_2;

		private ToolTip EncToolTip_3;

		private ICard _card;

		public ICard Card
		{
			get
			{
				return this._card;
			}
			set
			{
				this._card = value;
				// A card carrying CardPartInfo is replaced by its RedeemCard, so the getter can
				// return a different card than the one assigned.
				if (this._card != null && this._card.HasCardInfo<CardPartInfo>())
				{
					this._card = this._card.GetCardInfo<CardPartInfo>().RedeemCard;
				}
				// Every assignment refreshes, even when the same card is set again.
				this.Refresh();
			}
		}

		private void Refresh()
		{
			// Null and every non-Animal type end here, and nothing else is updated, so the hidden
			// widgets keep their old text.
			if (this.Card == null || this.Card.type != CardType.Animal)
			{
				base.gameObject.SetActive(false);
				return;
			}
			base.gameObject.SetActive(true);
			if (this.Rarity != null)
			{
				if (this.Card.rarity.HasValue)
				{
					// Rarity is shown as its integer value, for example 3. When rarity has no
					// value, the label and its tooltip keep their previous content.
					this.Rarity.text = string.Empty + (int)this.Card.rarity.Value;
					if (this.RarityToolTip == null)
					{
						// The tooltip is attached to the label's parent, not to the label, so the
						// label needs a parent.
						this.RarityToolTip = ToolTip.FindOrCreateToolTip(this.Rarity.transform.parent.gameObject);
					}
					this.RarityToolTip.Text = Loca.Get("tt_card_rarity", new[] {"level", string.Empty + (int)this.Card.rarity.Value});
				}
			}
			if (this.Favored != null && this.Card.HasCardInfo<BreedingCardInfo>())
			{
				// FavoredBy is appended both to the sprite prefix and, below, to the loca key, so
				// the sprite names and the text keys must use the same suffixes.
				this.Favored.spriteName = "popularity_icon_" + this.Card.GetCardInfo<BreedingCardInfo>().FavoredBy;
				this.Favored.Update();
				if (this.FavoredToolTip == null)
				{
					this.FavoredToolTip = ToolTip.FindOrCreateToolTip(this.Favored.gameObject);
				}
				this.FavoredToolTip.Text = Loca.Get("tt_card_popularity_" + this.Card.GetCardInfo<BreedingCardInfo>().FavoredBy);
			}
			if (this.Breeding != null && this.Card.HasCardInfo<BreedingCardInfo>())
			{
				this.Breeding.text = this.Card.GetCardInfo<BreedingCardInfo>().BreedingProb + "%";
				// The thresholds run in this order: 0 or less gives none, up to 10 gives low,
				// below 30 gives normal, and 30 or more keeps high. For example, 10 gives low and
				// 30 gives high.
				var descr = "high";
				if (this.Card.GetCardInfo<BreedingCardInfo>().BreedingProb <= 0f)
				{
					descr = "none";
				}
				else if (this.Card.GetCardInfo<BreedingCardInfo>().BreedingProb <= 10f)
				{
					descr = "low";
				}
				else if (this.Card.GetCardInfo<BreedingCardInfo>().BreedingProb < 30f)
				{
					descr = "normal";
				}
				if (this.BreedingToolTip == null)
				{
					this.BreedingToolTip = ToolTip.FindOrCreateToolTip(this.Breeding.transform.parent.gameObject);
				}
				this.BreedingToolTip.Text = Loca.Get("tt_card_breeding_" + descr);
			}
			// The two lists are filled in step, so an index in one matches the same habitat in the
			// other. The fixed order is Grass, Forest, Rocks, Desert, Ocean, Jungle, Ice. Only the
			// first three entries are shown. For example, a Forest|Ice card puts the wood icon in
			// Type1 and the ice icon in Type2, and Type3 is hidden.
			var spriteNames = new List<string>();
			var locas = new List<string>();
			if ((this.Card.category & CardCategory.Grass) > 0)
			{
				spriteNames.Add("icon_gras_a");
				locas.Add("tt_shop_card_selection_category_grass");
			}
			if ((this.Card.category & CardCategory.Forest) > 0)
			{
				spriteNames.Add("icon_wood_a");
				locas.Add("tt_shop_card_selection_category_forrest");
			}
			if ((this.Card.category & CardCategory.Rocks) > 0)
			{
				spriteNames.Add("icon_rocks_a");
				locas.Add("tt_shop_card_selection_category_rocks");
			}
			if ((this.Card.category & CardCategory.Desert) > 0)
			{
				spriteNames.Add("icon_savanna_a");
				locas.Add("tt_shop_card_selection_category_savanna");
			}
			if ((this.Card.category & CardCategory.Ocean) > 0)
			{
				spriteNames.Add("icon_water_enclosure_a");
				locas.Add("tt_shop_card_selection_category_water");
			}
			if ((this.Card.category & CardCategory.Jungle) > 0)
			{
				spriteNames.Add("icon_jungle_a");
				locas.Add("tt_shop_card_selection_category_jungle");
			}
			if ((this.Card.category & CardCategory.Ice) > 0)
			{
				spriteNames.Add("icon_ice_a");
				locas.Add("tt_shop_card_selection_category_ice");
			}
			if (this.Type1 != null)
			{
				if (this.EncToolTip_1 == null)
				{
					this.EncToolTip_1 = ToolTip.FindOrCreateToolTip(this.Type1.gameObject);
				}
				// Type1 is never hidden. With no matching category it gets an empty sprite name,
				// and its tooltip gets the text for an empty key.
				this.EncToolTip_1.Text = Loca.Get(locas.Count > 0 ? locas[0] : string.Empty);
				this.Type1.spriteName = spriteNames.Count > 0 ? spriteNames[0] : string.Empty;
				this.Type1.Update();
			}
			if (this.Type2 != null)
			{
				// Type2 and Type3 are hidden when too few habitats match. Their tooltips are
				// created only once they are first shown.
				if (spriteNames.Count > 1)
				{
					if (this.EncToolTip_2 == null)
					{
						this.EncToolTip_2 = ToolTip.FindOrCreateToolTip(this.Type2.gameObject);
					}
					this.EncToolTip_2.Text = Loca.Get(locas[1]);
					this.Type2.gameObject.SetActive(true);
					this.Type2.spriteName = spriteNames[1];
					this.Type2.Update();
				}
				else
				{
					this.Type2.gameObject.SetActive(false);
				}
			}
			if (this.Type3 != null)
			{
				if (spriteNames.Count > 2)
				{
					if (this.EncToolTip_3 == null)
					{
						this.EncToolTip_3 = ToolTip.FindOrCreateToolTip(this.Type3.gameObject);
					}
					this.EncToolTip_3.Text = Loca.Get(locas[2]);
					this.Type3.gameObject.SetActive(true);
					this.Type3.spriteName = spriteNames[2];
					this.Type3.Update();
				}
				else
				{
					this.Type3.gameObject.SetActive(false);
				}
			}
		}
	}
}
