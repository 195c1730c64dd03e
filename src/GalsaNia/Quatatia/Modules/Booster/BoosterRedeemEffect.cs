/*
 * Plays the redeem animation for booster cards. For each message it clones the revealed cards,
 * then every half second tweens the next clone toward a target chosen by card type. Each clone
 * reports back through OnBoosterCardMoveFinished, which adds its card to the card manager, and one
 * second after the last tween starts every clone is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
	public class BoosterRedeemEffect : MonoBehaviour
	{
		public Transform PartTarget;
		public Transform MoneyTarget;
		public Transform CardTarget;
		public GameObject Prefab;
		
		private IMessageBus _bus;
		private List<BoosterEffectCardViewModel> _cards;
		private ICardManager _cardManager;
		private List<ICard> _icards;
		private Coroutine _effectRoutine;
		
		private void Awake()
		{
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_bus.Subscribe<ShowBoosterRedeemEffectMessage>(OnStartEffectMessage);
			_cardManager = ServiceLocator.Instance.GetService<ICardManager>();
		}

		/// <summary>
		/// A new message stops any effect still running and destroys its clones before creating new
		/// ones. Cards that are not revealed get no clone.
		/// </summary>
		public void OnStartEffectMessage(ShowBoosterRedeemEffectMessage message)
		{
			_icards = message.ICards;
            
			if (_effectRoutine != null)
				StopCoroutine(_effectRoutine);
			if (_cards != null)
			{
				RemovedCards();
			}

            _cards = new List<BoosterEffectCardViewModel>();
            
			foreach (BoosterCardViewModel card in message.Cards)
			{
				if (card.IsRevealed())
				{
                    GameObject go = NGUITools.AddChild(gameObject, Prefab);
                    go.transform.position = card.gameObject.transform.position;

                    BoosterEffectCardViewModel cardEffect = go.GetComponent<BoosterEffectCardViewModel>();
                    cardEffect.BoosterCard = card.BoosterCard;
                    _cards.Add(cardEffect);
				}
			}
			
			_effectRoutine = StartCoroutine(PlayEffect());
		}

		private IEnumerator PlayEffect()
		{
			foreach (BoosterEffectCardViewModel card in _cards)
			{
				// The wait comes before each tween, so with three cards the tweens start at 0.5,
				// 1.0 and 1.5 seconds and the clones are removed at 2.5 seconds.
				yield return new WaitForSeconds(0.5f);
				if(card.BoosterCard.type == CardType.Part)
					card.TweenPosition.to = PartTarget;
				else if(card.BoosterCard.type == CardType.Money)
					card.TweenPosition.to = MoneyTarget;
				else
				{
					card.TweenPosition.to = CardTarget;
				}

				if (card.PlayTween.gameObject != null)
				{
					card.PlayTween.Play(true);
				}
			}

			yield return new WaitForSeconds(1);
			RemovedCards();
		}

		/// <summary>
		/// A money card is added directly with count 1. Any other card is matched by name against
		/// the message's ICards and the first match is added; when nothing matches, the whole list
		/// is logged.
		/// </summary>
		public void OnBoosterCardMoveFinished(ICard card)
		{
			if (card.type == CardType.Money)
			{
				_cardManager.AddCard(card, 1);
				return;
			}

			ICard cardToRedeem = _icards.Where(e => e.name == card.name).FirstOrDefault();
			
			if(cardToRedeem == null)
			{
				Logger.Log("[Booster] No card to redeem found in the list!", LogLevel.Error);
				Logger.Log("[Booster] _CardToRedeem: " + card.name, LogLevel.Info);
				foreach (ICard c in _icards)
				{
					Logger.Log("[Booster] CardInList: " + c.name, LogLevel.Info);
				}
				return;
			}

			// only add to card manager
			_cardManager.AddCardFromServer(cardToRedeem);
		}

		/// <summary>
		/// This leaves _cards null, which is why OnStartEffectMessage checks for null before
		/// calling it.
		/// </summary>
		private void RemovedCards()
		{
			foreach (BoosterEffectCardViewModel card in _cards)
			{
				NGUITools.Destroy(card.gameObject);
			}

			_cards.Clear();
			_cards = null;
		}
	}
}
