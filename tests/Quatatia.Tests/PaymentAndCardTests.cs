/*
 * Checks three client-side rules without a running game. PaymentManager.ExecuteRequest must let a
 * purchase through only when the balance covers it, CardUtils must turn server card type strings
 * into CardType values, and CardFilter must keep the cards that match its type and category masks.
 * Purchases go through TestRequest, whose purchase and failure hooks only record what happened, so
 * each payment case reads its outcome from the request's fields.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User;
using Xunit;

namespace Quatatia.Tests
{
    public class PaymentAndCardTests
    {
        public class TestResponse : PaymentResponse { }

        /// <summary>
        /// A purchase whose server call and failure popup are replaced by records.
        /// </summary>
        public class TestRequest : BasePaymentRequest<object, TestResponse>
        {
            public TestRequest(IPrice price, int amount) : base(price, amount, null) { }

            /// <summary>
            /// Set only by PerformPurchase; the payment test expects it to be true exactly when no
            /// failure was recorded.
            /// </summary>
            public bool Purchased;
            /// <summary>
            /// Starts at None, so a request that passes the balance check keeps None, which the
            /// first payment case expects.
            /// </summary>
            public PaymentFailure Failure = PaymentFailure.None;

            protected override void PerformPurchase() { Purchased = true; }

            protected override void OnFail(PaymentFailure paymentFailure, string detail) { Failure = paymentFailure; }
        }

        /// <summary>
        /// No-op notification manager that fills PaymentManager's constructor; none of its calls do
        /// anything.
        /// </summary>
        public class Notifications : IBackendNotificationManager
        {
            public void AddNotificationHandler(int type, BackendNotificationHandler handler) { }
            public void RefreshNotifications() { }
            public void SetNotificationFetched(int id) { }
            public void SetNotificationFetched(int id, Dictionary<string, object> param) { }
            public void SetNotificationFetched(int id, Dictionary<string, object> param, NotificationFetchedHandler onFetched) { }
        }

        public class Levels : IUserLevelProvider
        {
            /// <summary>
            /// Returns a new UserLevel on every read, so no level state carries over between reads.
            /// </summary>
            public ILevel Level { get { return new UserLevel(); } }
            public void GrantedXp(ReceivedXp xp) { }
        }

        // Balance 100 coins and 5 premium; the request pays price * amount.
        [Theory]
        [InlineData(50, Currency.Default, 2, PaymentFailure.None)]
        [InlineData(60, Currency.Default, 2, PaymentFailure.Balance)]
        [InlineData(6, Currency.Premium, 1, PaymentFailure.BalancePremium)]
        public void ExecuteRequest_PurchasesOnlyWhatTheBalanceCovers(int price, Currency currency, int amount, PaymentFailure expected)
        {
            // Only the level provider, message bus and notification manager are given; the other
            // arguments stay null for these purchases.
            var manager = new PaymentManager(null, null, new Levels(), new MessageBus(), new Notifications(), null);
            manager.Balance = new Balance(100, 5);
            var request = new TestRequest(new SimplePrice(price, currency), amount);

            // With 100 coins and 5 premium: 50 × 2 = 100 equals the balance and passes. 60 × 2 =
            // 120 exceeds it and fails with Balance. 6 × 1 = 6 exceeds the 5 premium and fails
            // with BalancePremium, so premium prices are checked against the premium balance.
            manager.ExecuteRequest(request);

            Assert.Equal(expected, request.Failure);
            Assert.Equal(expected == PaymentFailure.None, request.Purchased);
        }

        [Theory]
        [InlineData("animal", CardType.Animal)]
        [InlineData("enclosure_object", CardType.Enclosure_Object)]
        [InlineData("enclosure_building", CardType.Enclosure_Building)]
        [InlineData("part", CardType.Part)]
        public void ConvertToCardType_MapsServerStrings(string serverType, CardType expected)
        {
            Assert.Equal(expected, CardUtils.ConvertToCardType(serverType));
        }

        [Fact]
        public void CardFilter_MatchesAnyGivenTypeAndAnyGivenCategory()
        {
            var grassAnimal = new VOCard { Id = 1, type = CardType.Animal, category = CardCategory.Grass };
            var desertBaby = new VOCard { Id = 2, type = CardType.Baby, category = CardCategory.Desert };
            // Its category holds two flags; sharing Forest with the filter's mask is enough for a
            // match.
            var forestBaby = new VOCard { Id = 3, type = CardType.Baby, category = CardCategory.Forest | CardCategory.Ice };
            var grassDecoration = new VOCard { Id = 4, type = CardType.Decoration, category = CardCategory.Grass };
            var cards = new List<ICard> { grassAnimal, desertBaby, forestBaby, grassDecoration };

            var filter = new CardFilter(CardType.Animal | CardType.Baby, CardCategory.Grass | CardCategory.Forest);

            // desertBaby has a listed type but no listed category, and grassDecoration a listed
            // category but no listed type, so both are dropped; input order is kept.
            Assert.Equal(new ICard[] { grassAnimal, forestBaby }, filter.Filter(cards).ToArray());
            // A filter built without arguments keeps every card, in order.
            Assert.Equal(cards, new CardFilter().Filter(cards).ToList());
            // Given only a type, the filter leaves the category unrestricted.
            Assert.Equal(new ICard[] { grassDecoration }, new CardFilter(CardType.Decoration).Filter(cards).ToArray());
        }
    }
}
