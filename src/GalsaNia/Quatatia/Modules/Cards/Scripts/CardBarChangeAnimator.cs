/*
 * Animates the card bar after its cards change. It first offsets each card's drag item so the card
 * appears where it was before, then lets every drag item spring back to its current target.
 * AnimateCardChange stores the before-snapshots passed in, sorts the view models left to right and
 * picks one case: new cards added, changed card count zero, order changed by Id, or unchanged. The
 * private case methods read those stored fields, so they only work after AnimateCardChange has
 * run. AnimateCardAmountChange separately bumps one card.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    /// <summary>
    /// This component attaches to the card list and is responsible for animating the various changes to the card list.
    /// These include: 
    /// - adding a card that already exists,
    /// - adding a card,
    /// - removing a card.
    /// </summary>
    public class CardBarChangeAnimator : MonoBehaviour
    {
        /// <summary>
        /// The height above its slot from which the newly added changed card drops in.
        /// </summary>
        public float NewCardYOffset = 650f;
        public float NewCardTweenTime = .5f;
        /// <summary>
        /// The extra rise for a card whose amount went up, added on top of its normal target.
        /// </summary>
        public float ChangedCardYOffset = 50f;

        private CardViewModel[] _viewModels;
        private Vector3[] _localDragItemPositionsBefore;
        private ICard _changedCard;
        private Vector3[] _viewModelPositions;
        private bool[] _selectedStatesBefore;
        private ICard[] _cardOrderBefore;
        /// <summary>
        /// The horizontal spacing between neighbouring slots, used to line up cards that were not
        /// in the old order.
        /// </summary>
        private float _cardDistance;

        /// <summary>
        /// Call this to initiate the animating.
        /// </summary>
        public void AnimateCardChange(ICard changedCard, ICard[] cardOrderBefore, Vector3[] localDragItemPositionsBefore, Vector3[] viewModelPositions, bool[] activeStatesBefore, bool newCardsAdded)
        {
            _changedCard = changedCard;
            _localDragItemPositionsBefore = localDragItemPositionsBefore;
            _viewModelPositions = viewModelPositions;
            _cardOrderBefore = cardOrderBefore;
            _selectedStatesBefore = activeStatesBefore;
            // Sorted by x so that index i is the i-th slot from the left, as the index comparisons
            // below expect.
            _viewModels = GetComponentsInChildren<CardViewModel>().OrderBy((CardViewModel card) => card.transform.localPosition.x).ToArray();

            if (_viewModels.Count() > 1)
            {
                // For example, slots at x 0 and 120 give a spacing of 120; with fewer than two
                // cards the previous spacing is kept.
                _cardDistance = _viewModels[1].transform.localPosition.x - _viewModels[0].transform.localPosition.x;
            }

            if (newCardsAdded)
            {
                AddNewCards();
            }
            else if (_changedCard.Count == 0)
            {
                RemoveCard();
            }
            else
            {
                // Compares Ids slot by slot, skipping empty entries; _cardOrderBefore needs at
                // least as many entries as there are view models.
                var orderChanged = false;
                for (var i = 0; i < _viewModels.Count(); i++)
                {
                    if (_cardOrderBefore[i] != null && _viewModels[i].Card != null)
                    {
                        orderChanged = orderChanged || _viewModels[i].Card.Id != _cardOrderBefore[i].Id;
                    }
                }

                if (orderChanged)
                {
                    Reorder();
                }
                else
                {
                    CheckValues();
                }
            }

            // After a removal every card is unselected; each drag item then springs from its
            // offset to its target, which produces the visible motion.
            foreach (var card in _viewModels)
            {
                if (!newCardsAdded && card.DragItem.IsSelected && _changedCard.Count == 0)
                {
                    card.DragItem.IsSelected = false;
                }

                card.DragItem.SpringToCurrentTarget();
            }
        }

        public void AnimateCardAmountChange(ICard changedCard, bool added)
        {
            _changedCard = changedCard;
            _viewModels = GetComponentsInChildren<CardViewModel>().OrderBy((CardViewModel card) => card.transform.localPosition.x).ToArray();
            foreach (var change in _viewModels)
            {
                if (change.Card.Id == _changedCard.Id)
                {
                    // An addition raises the card by ChangedCardYOffset; otherwise the offset is
                    // zero and the card just springs to its target.
                    change.DragItem.SpringToOffsetPosition(new Vector3(0, ChangedCardYOffset * (added ? 1 : 0), 0));
                }
            }
        }

        /// <summary>
        /// When the order is unchanged, each active card gets back its old selection and its exact
        /// old drag item position, found by reference in the old order.
        /// </summary>
        private void CheckValues()
        {
            foreach (var card in _viewModels.Where(card => card.gameObject.activeSelf))
            {
                var cardPosition = card.DragItem.transform;
                var index = Array.IndexOf(_cardOrderBefore, card.Card);
                card.DragItem.IsSelected = _selectedStatesBefore[index];
                cardPosition.localPosition = _localDragItemPositionsBefore[index];
            }
        }

        /// <summary>
        /// The changed card starts from the offset of its old slot. Every other active card uses
        /// the old position of the slot at its current index, counted over inactive cards too.
        /// </summary>
        private void Reorder()
        {
            var vieModelCounter = 0;
            foreach (var card in _viewModels)
            {
                if (_changedCard.Id == card.Card.Id && card.gameObject.activeSelf)
                {
                    var cardPosition = card.DragItem.transform;
                    var index = Array.IndexOf(_cardOrderBefore, card.Card);
                    card.DragItem.IsSelected = _selectedStatesBefore[index];
                    var newPosition = _viewModelPositions[index];
                    var tweenValue = (newPosition - card.transform.localPosition).x;
                    cardPosition.localPosition = new Vector3(tweenValue, CardBar.ShowAllCards ? card.DragItem.ActiveYOffset : 0, 0);
                }
                else if (card.gameObject.activeSelf)
                {
                    var cardPosition = card.DragItem.transform;
                    var newPosition = _viewModelPositions[vieModelCounter];
                    var tweenValue = (newPosition - card.transform.localPosition).x;
                    cardPosition.localPosition = new Vector3(tweenValue, CardBar.ShowAllCards ? card.DragItem.ActiveYOffset : 0, 0);
                }

                vieModelCounter++;
            }
        }

        /// <summary>
        /// Needs at least one old view model position, since the scan starts from the first one.
        /// </summary>
        private void RemoveCard()
        {
            var maxOldX = _viewModelPositions[0].x;
            foreach (var card in _viewModels.Where(card => CardArrayContains(_cardOrderBefore, card.Card) && card.gameObject.activeSelf))
            {
                card.DragItem.IsSelected = false;
                var index = Array.IndexOf(_cardOrderBefore, card.Card);
                ResetDragItemPosition(card, index);
                // Keeps the largest old x, so the newcomers start right of the old row.
                if (maxOldX < _viewModelPositions[index].x)
                {
                    maxOldX = _viewModelPositions[index].x;
                }
            }

            int newIndex = 1;
            // Cards absent from the old order line up to the right of the old row; for example,
            // maxOldX 240 and spacing 120 put the first at 360 and the next at 480.
            foreach (var card in _viewModels.Where(card => !CardArrayContains(_cardOrderBefore, card.Card) && card.gameObject.activeSelf))
            {
                var cardPosition = card.DragItem.transform;
                card.DragItem.IsSelected = false;
                var tweenValue = (maxOldX + (_cardDistance * newIndex)) - card.transform.localPosition.x;
                cardPosition.localPosition = new Vector3(tweenValue, CardBar.ShowAllCards ? cardPosition.localPosition.y : 0, 0);
                newIndex++;
            }
        }

        /// <summary>
        /// Old cards keep their selection and start from their old slots. The changed card fades in
        /// from above, and other new cards line up from the leftmost old x.
        /// </summary>
        private void AddNewCards()
        {
            var minOldX = 0f;
            if (_viewModelPositions.Count() > 0)
            {
                minOldX = _viewModelPositions[0].x;
            }

            foreach (var card in _viewModels.Where(card => CardArrayContains(_cardOrderBefore, card.Card) && card.gameObject.activeSelf))
            {
                var index = Array.IndexOf(_cardOrderBefore, card.Card);
                card.DragItem.IsSelected = _selectedStatesBefore[index];
                ResetDragItemPosition(card, index);
                if (minOldX > _viewModelPositions[index].x)
                {
                    minOldX = _viewModelPositions[index].x;
                }
            }

            int newIndex = 0;
            foreach (var card in _viewModels.Where(card => !CardArrayContains(_cardOrderBefore, card.Card) && card.gameObject.activeSelf))
            {
                var cardPosition = card.DragItem.transform;
                card.DragItem.IsSelected = false;
                if (_changedCard.Id == card.Card.Id)
                {
                    // The card starts transparent at NewCardYOffset and fades to full alpha over
                    // NewCardTweenTime while its spring brings it down.
                    cardPosition.GetComponent<UIWidget>().alpha = 0;
                    TweenAlpha.Begin(cardPosition.gameObject, NewCardTweenTime, 1f);
                    cardPosition.localPosition = new Vector3(0, NewCardYOffset, 0);
                }
                else
                {
                    // For example, minOldX 0 and spacing 120 put the new cards at 0, 120 and 240
                    // in order.
                    var tweenValue = (minOldX + (_cardDistance * newIndex)) - card.transform.localPosition.x;
                    cardPosition.localPosition = new Vector3(tweenValue, CardBar.ShowAllCards ? card.DragItem.ActiveYOffset : 0, 0);
                    newIndex++;
                }
            }
        }

        /// <summary>
        /// Matches by Id and skips null entries; a null array or a null card gives false.
        /// </summary>
        public static bool CardArrayContains(ICard[] arr, ICard myCard)
        {
            if (myCard == null || arr == null)
                return false;
            foreach (var card in arr)
            {
                if (card != null && card.Id == myCard.Id)
                    return true;
            }

            return false;
        }

        private void ResetDragItemPosition(CardViewModel card, int oldCardIndex)
        {
            var cardPosition = card.DragItem.transform;
            // The offset from the card's current slot back to its old one; for example, old x 120
            // and current x 240 give -120.
            var tweenValue = (_viewModelPositions[oldCardIndex] - card.transform.localPosition).x;
            // y is ActiveYOffset in show-all mode; otherwise it is the current y for a selected
            // card and 0 for the rest.
            cardPosition.localPosition = new Vector3(tweenValue, CardBar.ShowAllCards ? card.DragItem.ActiveYOffset : card.DragItem.IsSelected ? cardPosition.localPosition.y : 0, 0);
        }
    }
}
