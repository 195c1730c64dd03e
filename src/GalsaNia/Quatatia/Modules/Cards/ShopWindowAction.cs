/*
 * Window action carrying a card filter, a card id and a library flag for the shop.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public class ShopWindowAction : BaseWindowAction
    {
        public CardFilter Filter { get; set; }
        public int CardId { get; set; }
	    public bool IsOpenLibrary { get; set; }
	}
}
