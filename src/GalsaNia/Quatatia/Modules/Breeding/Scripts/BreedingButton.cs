using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    /// <summary>
    /// Represents a breeding button (fodder, lair, waterhole and upgrade buttons)
    /// </summary>
    public class BreedingButton : MonoBehaviour
    {
        /// <summary>
        /// BreedingSelection uses these parts without null checks, so each referenced button needs
        /// all of them assigned.
        /// </summary>
        public UIButton Base;

        public UILabel Label;
        public UILabel BonusLabel;

        public UISprite BuyIcon;
        public UISprite CheckIcon;
    }
}
