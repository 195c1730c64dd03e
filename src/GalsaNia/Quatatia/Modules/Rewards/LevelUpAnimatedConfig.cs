/*
 * Extends the level-up panel so that, after the base setup, its cards and rewards appear one after
 * another. The base Init builds the views. A coroutine then waits for the frame to end and gives
 * each filled card view, and then each filled reward view, a spawn delay that grows by
 * RewardSpawnDelay at each step.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpAnimatedConfig : LevelUpConfig
    {
        protected SwipeListContentProvider<LevelUpCardViewModel, ICard> _cardContentProvider;
        /// <summary>
        /// Running total of the spawn delays. It is reset to zero at the start of each animation
        /// pass, so calling Init again starts the stagger over.
        /// </summary>
        private float _delay;
        public float RewardSpawnDelay = 0.8f;

        public override void Init(IEnumerable<ICard> cards, IEnumerable<VOReward> rewards)
        {
            base.Init(cards, rewards);
            StartCoroutine(StartAnimations());
        }

        private IEnumerator StartAnimations()
        {
            // Holds off the search for views until the end of the current frame, after the base
            // Init call has returned.
            yield return new WaitForEndOfFrame();

            _delay = 0f;
            // Only the cards on the swipe list's current visible page are animated. Views without
            // a card are skipped and do not add to the delay.
            foreach (LevelUpCardViewModel card in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>())
            {
                if (card.Card != null)
                {
                    // The delay grows before each use. With the default 0.8, the first card spawns
                    // at 0.8 s and the second at 1.6 s. The reward views carry on from the last
                    // card's delay.
                    card.SpawnCard(_delay += RewardSpawnDelay);
                }
            }
            foreach(RewardViewModel reward in RewardGroup.GetComponentsInChildren<RewardViewModel>())
            {
                if (reward.Card != null)
                {
                    reward.SpawnReward(_delay += RewardSpawnDelay);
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
