/*
 * Detail panel for the selected breeding slot. Assigning Selection redraws it. With no selection
 * it shows the empty widget. Otherwise it copies texts from the selected BreedingSlotViewModel's
 * labels and reads the slot's breeding and breeding-centre data for the probability, rarity,
 * progress bar and bonus buttons. RefreshInterval updates only the remaining-time text, copied
 * from the slot view model's finishing label.
 */
using GalsaNia.Scripts.ViewModels;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingSelection : MonoBehaviour
    {
        public UIWidget Occupied;
        public UIWidget Empty;
        
        public UILabel AnimalLabel;
        public CardImage AnimalImage;

        public UILabel FinishedLabel;
        public UILabel ProbLabel;
        public UILabel RarityLabel;

        public UISprite FavoredBy;

        public ProgressBarWithText ProgressBar;

        public BreedingButton FodderButton;
        public BreedingButton LairButton;
        public BreedingButton WaterholeButton;
        public BreedingButton UpgradeButton;

        /// <summary>
        /// Backing field for Selection. Writing it directly skips Refresh.
        /// </summary>
        private BreedingSlotViewModel _slot;

        public BreedingSlotViewModel Selection
        {
            get
            {
                return _slot;
            }
            set
            {
                _slot = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // Occupied and Empty are optional here, unlike in BreedingSlotViewModel.
            if (Selection == null)
            {
                if (Occupied != null) { Occupied.gameObject.SetActive(false); }
                if (Empty != null) { Empty.gameObject.SetActive(true); }
                return;
            }

            if (Occupied != null) { Occupied.gameObject.SetActive(true); }
            if (Empty != null) { Empty.gameObject.SetActive(false); }

            // The selected view model's AnimalName, Image and FinishingLabel must be assigned and
            // already refreshed, because their current values are copied as they stand. Its Slot
            // must not be null.
            if (AnimalLabel != null) { AnimalLabel.text = Selection.AnimalName.text; }
            if (AnimalImage != null) { AnimalImage.Card = Selection.Image.Card; }
            if (FinishedLabel != null) 
            { 
                FinishedLabel.text = Selection.FinishingLabel.text;
                // Hidden when there is no breeding or it has finished, matching when
                // BreedingSlotViewModel shows its finishing label.
                FinishedLabel.gameObject.SetActive(Selection.Slot.Breeding != null && !Selection.Slot.Breeding.Finished);
            }

            // Without a breeding, the detail labels and buttons keep the values from the previous
            // selection.
            if (Selection.Slot.Breeding != null)
            {
                // Shows the card's base chance. The progress bar below uses the slot's
                // BreedingProb instead, so the two can differ.
                if (ProbLabel != null) { ProbLabel.text = Selection.Slot.Breeding.Card.GetCardInfo<BreedingCardInfo>().BreedingProb + "%"; }
                if (RarityLabel != null) { RarityLabel.text = (int)Selection.Slot.Breeding.Card.rarity.Value + string.Empty; }
                if (FavoredBy != null) { FavoredBy.spriteName = "popularity_icon_" + Selection.Slot.Breeding.Card.GetCardInfo<BreedingCardInfo>().FavoredBy; } 

                if (ProgressBar != null) 
                {
                    // The percentage becomes a 0 to 1 fraction: a BreedingProb of 35 gives 0.35.
                    ProgressBar.Progress = (float)Selection.Slot.BreedingProb / 100f;
                    ProgressBar.ProgressLabel = Selection.BreedingProbLabel;
                }

                if (FodderButton != null)
                {
                    // The bonus texts are fixed: +50% for fodder, +10% for lair and +5% for
                    // waterhole. Each button is enabled only while its bonus is inactive and the
                    // breeding has not finished.
                    FodderButton.BonusLabel.text = PercentText(50f);
                    FodderButton.CheckIcon.gameObject.SetActive(Selection.Slot.Breeding.Fodder);
                    FodderButton.BuyIcon.gameObject.SetActive(!Selection.Slot.Breeding.Fodder);
                    FodderButton.Base.isEnabled = !Selection.Slot.Breeding.Fodder && !Selection.Slot.Breeding.Finished;
                }

                if (LairButton != null)
                {
                    LairButton.BonusLabel.text = PercentText(10f);
                    LairButton.CheckIcon.gameObject.SetActive(Selection.Slot.Breeding.LairBonusActive);
                    LairButton.BuyIcon.gameObject.SetActive(!Selection.Slot.Breeding.LairBonusActive);
                    LairButton.Base.isEnabled = !Selection.Slot.Breeding.LairBonusActive && !Selection.Slot.Breeding.Finished;
                }

                if (WaterholeButton != null)
                {
                    WaterholeButton.BonusLabel.text = PercentText(5f);
                    WaterholeButton.CheckIcon.gameObject.SetActive(Selection.Slot.Breeding.WaterholeBonusActive);
                    WaterholeButton.BuyIcon.gameObject.SetActive(!Selection.Slot.Breeding.WaterholeBonusActive);
                    WaterholeButton.Base.isEnabled = !Selection.Slot.Breeding.WaterholeBonusActive && !Selection.Slot.Breeding.Finished;
                }

                if (UpgradeButton != null)
                {
                    // The upgrade button works the other way round from the bonus buttons: the buy
                    // icon and enabled state follow MayUpgrade, and the check icon shows when no
                    // upgrade is possible.
                    UpgradeButton.CheckIcon.gameObject.SetActive(!Selection.Slot.BreedingCentre.MayUpgrade);
                    UpgradeButton.BuyIcon.gameObject.SetActive(Selection.Slot.BreedingCentre.MayUpgrade);
                    UpgradeButton.Label.text = Selection.Slot.BreedingCentre.MayUpgrade ? 
                        Services.Loca.Get("breeding_window_view_model", "step", Selection.Slot.BreedingCentre.NextUpgradeTier + string.Empty)
                        : Services.Loca.Get("breeding_window_view_model_upgrade_breeding_station");
                    // With an upgrade available it shows the next step's +5%. Otherwise it shows
                    // the current upgrade bonus; for example, 15 becomes "+15%".
                    UpgradeButton.BonusLabel.text = PercentText(Selection.Slot.BreedingCentre.MayUpgrade ? 5f : Selection.Slot.BreedingCentre.BonusCurrentUpgrades);
                    UpgradeButton.Base.isEnabled = Selection.Slot.BreedingCentre.MayUpgrade;                    
                }
             
            }
        }

        private string PercentText(float p)
        {
            // The float is turned into text with default formatting: 50f gives "+50%" and 2.5f
            // gives "+2.5%".
            return "+" + p + "%";
        }

        /// <summary>
        /// The selected slot view model's RefreshInterval must run before this, or the copied text
        /// is one tick behind. The label's visibility is not updated here.
        /// </summary>
        public void RefreshInterval()
        {
            if (FinishedLabel != null && Selection != null) 
            {
                FinishedLabel.text = Selection.FinishingLabel.text;
            }
        }
    }
}
