/*
 * One offer in the purchase window. Setup(listIndex) binds it to the store item at that index and
 * to that item's VOPaymentConfig from PaymentController. It then writes the coin and card
 * headline, the card image, the bonus badge and the local price. OnPurchase starts at most one
 * purchase per enable through the ready flag, which OnEnable resets, and closes the window every
 * time.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json;

using UnityEngine;

public class PaymentItem : MonoBehaviour
{
    #region Fields

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public UILabel Headline1;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public UILabel Headline2;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public UILabel Price;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public Transform BonusTransform;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public UILabel BonuslLabel;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Used in Inspector.")]
    public UI2DSprite CardImage;


    #endregion

    #region Fields

    private PurchasableItem item;

    private VOPaymentConfig config;

    /// <summary>
    /// True from OnEnable until the first OnPurchase, so repeated clicks while the window stays
    /// open start only one purchase.
    /// </summary>
    private bool ready;

    #endregion


    #region Public Methods and Operators

    public void OnPurchase()
    {
        if (this.ready)
        {
            PaymentController.Instance.Purchase(this.item.Id);
            this.ready = false;
        }

        // Close runs even when no purchase was started.
        PaymentController.Instance.Close();
    }

    public void Setup(int listIndex)
    {
        this.item = Unibiller.AllPurchasableItems[listIndex];
        this.config = PaymentController.Instance.PaymentConfig[this.item.Id];

        var cardManager = ServiceLocator.Instance.GetService<ICardManager>();
        var animationRepo = ServiceLocator.Instance.GetService<AnimationRepository>();

        // For an offer that is not best price, all text goes into Headline1 and Headline2 is left
        // untouched. For a best-price offer, coins go into Headline1 and cards into Headline2,
        // which is cleared when there are no cards.
        if (!this.config.IsBestPrice)
        {
            var string1 = Loca.Get("label_paymentcoins");
            var keyText = "%%value%%";

            // "%%value%%" is replaced by the coin count, so a text "%%value%% coins" with Coins
            // 500 becomes "500 coins".
            var string2 = string1.Replace(keyText, this.config.Coins.ToString());

            // Only the first card's name is used, looked up as its name plus "_name". With three
            // cards the suffix is " + 3x " followed by that name.
            if (this.config.Cards.Count == 1)
            {
                string2 = string2 + " + " + Loca.Get(cardManager.GetCard(this.config.Cards[0]).name + "_name");
            }
            else if (this.config.Cards.Count > 1)
            {
                string2 = string2 + " + " + this.config.Cards.Count + "x " + Loca.Get(cardManager.GetCard(this.config.Cards[0]).name + "_name");
            }

            this.Headline1.text = string2;
            
        } 
        else 
        {
            this.Headline1.text = Loca.Get("label_paymentcoins").Replace("%%value%%", this.config.Coins.ToString());
            if (this.config.Cards.Count == 1)
            {
                this.Headline2.text = " + " + Loca.Get(cardManager.GetCard(this.config.Cards[0]).name + "_name");
            } 
            else if (this.config.Cards.Count > 1)
            {
                this.Headline2.text = " + " + this.config.Cards.Count + "x " + Loca.Get(cardManager.GetCard(this.config.Cards[0]).name + "_name");
            }
            else 
            {
                this.Headline2.text = string.Empty;
            }
        } 

        // Needs both an assigned image and at least one card; the sprite key is the first card's
        // name plus "_card".
        if (this.CardImage != null && this.config.Cards.Count > 0)
        {
            this.CardImage.sprite2D = animationRepo.GetImage(cardManager.GetCard(this.config.Cards[0]).name + "_card").Sprite;
        }

        // The bonus badge is optional; a bonus of 10 shows "10%", and zero or less hides it.
        if (this.BonusTransform != null)
        {
            if (this.config.Bonus > 0)
            {
                this.BonuslLabel.text = this.config.Bonus + "%";
                this.BonusTransform.gameObject.SetActive(true);
            }
            else 
            {
                this.BonusTransform.gameObject.SetActive(false);
            }
        }

        // "f2" gives two decimals in the current culture, so 4.5 with "EUR" reads "4.50 EUR*".
        this.Price.text = this.item.priceInLocalCurrency.ToString("f2") + " " + this.item.isoCurrencySymbol + "*";
    }

    #endregion

    #region Methods

    private void OnEnable()
    {
        this.ready = true;
    }

    #endregion
}
