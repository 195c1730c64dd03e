/*
 * Sets up a level-up panel from a set of cards and rewards. Init binds the cards to a swipe list
 * through a content provider, which is created once and then reused. It fills a layout group with
 * one reward prefab instance per reward. CleanUp resets the spawn animations and then unbinds the
 * list's provider.
 */
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpConfig : MonoBehaviour
    {
        public UILabel TitleLabel;
        public UILabel ContentLabel;
        public UILabel RewardsLabel;
        public UILabel NextLevelLabel;
        public SwipeListConfig CardList;
        public LayoutGroup RewardGroup;
        public GameObject RewardPrefab;

        protected SwipeListContentProvider<LevelUpCardViewModel, ICard> _cardContentProvider;

        /// <summary>
        /// Both sections are optional. When CardList is null the cards are ignored, and when
        /// RewardGroup is null the rewards are never enumerated.
        /// </summary>
        public virtual void Init(IEnumerable<ICard> cards, IEnumerable<VOReward> rewards)
        {
            if (CardList != null)
            {
                // The provider and its callbacks are built only on the first Init. Later calls
                // reuse it and only swap the data.
                if (_cardContentProvider == null)
                {
                    _cardContentProvider = new SwipeListContentProvider<LevelUpCardViewModel, ICard>(CardList)
                    {
                        UpdateDelegate = UpdateCard,
                        ResetDelegate = ResetCard
                    };
                }
                // The order matters: fresh data first, then hand the provider to the list, then
                // lay out its tables.
                _cardContentProvider.UpdateData(cards);
                CardList.UpdateDataProvider(_cardContentProvider);
                _cardContentProvider.RepositionTables();
            }
            if (RewardGroup != null)
            {
                // Removes the views from any earlier Init, so that calling Init again does not
                // pile up duplicate reward entries.
                RewardGroup.Clear();
                foreach (VOReward reward in rewards)
                {
                    GameObject go = NGUITools.AddChild(RewardGroup.gameObject, RewardPrefab);
                    // Expects the RewardPrefab to carry a RewardViewModel component on its root.
                    RewardViewModel revm = go.GetComponent<RewardViewModel>();
                    revm.Reward = reward;
                }

                // Asks the layout group to arrange the new children, instead of doing it inside
                // this loop.
                RewardGroup.repositionNow = true;
            }
        }

        /// <summary>
        /// Unlike Init, this method has no null checks, so CardList and RewardGroup must both be
        /// set.
        /// </summary>
        public void CleanUp()
        {
            ResetAnimations();
            CardList.ClearDataProvider();
        }

        /// <summary>
        /// Resets only the card views on the current visible page that hold a card, and only the
        /// reward views whose Card is set.
        /// </summary>
        public void ResetAnimations()
        {
            foreach (LevelUpCardViewModel card in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>())
            {
                if (card.Card != null)
                {
                    card.Reset();
                }
            }
            foreach (RewardViewModel reward in RewardGroup.GetComponentsInChildren<RewardViewModel>())
            {
                if (reward.Card != null)
                {
                    reward.Reset();
                }
            }
        }

        #region TableView callbacks
        private void UpdateCard(LevelUpCardViewModel comp, ICard data, int index)
        {
            comp.Card = data;
        }

        private void ResetCard(LevelUpCardViewModel comp, int index)
        {
            comp.Card = null;
        }
        #endregion
    }
}
