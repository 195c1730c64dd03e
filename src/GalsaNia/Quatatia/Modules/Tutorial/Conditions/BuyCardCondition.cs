/*
 * Condition that counts one progress step for each successful card purchase whose new card passes
 * the card filter of CardCondition.
 */
using System;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Payment.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class BuyCardCondition : CardCondition
	{
        public BuyCardCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        protected override void Init()
        {
			Subscribed(_bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnCardBought));
        }

		protected override void Deinit()
        {
        }

        private void OnCardBought(PaymentSuccessMessage<BuyCardResponse> msg)
        {
            // Responses without a new card do not count toward progress.
            if (msg.Response.NewCard != null)
            {
                CheckProgress(msg.Response.NewCard);
            }
        }
    }
}
