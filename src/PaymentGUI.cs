/*
 * Drives the premium purchase window. OnEnable sets up one PaymentItem per purchasable store item
 * and shows a rabbit with a first-purchase bubble or a diamond graphic, depending on whether the
 * player has paid before. It also fills the localized labels from PaymentController. OnDisable
 * publishes a message that turns the fully modal overlay off, and OnClose hands closing to
 * PaymentController.
 */
using System.Diagnostics.CodeAnalysis;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

using UnityEngine;

public class PaymentGUI : MonoBehaviour
{
    #region Fields

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel BestPriceLabel;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel BubbleText;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public Transform DiamontTransform;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel Headline;

    /// <summary>
    /// Entry i is bound to the i-th store item; there must be at least as many entries as
    /// Unibiller.AllPurchasableItems, and extra entries are not set up.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public PaymentItem[] PaymentItems;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public Transform RabbitTransform;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel SalesTax;

    #endregion

    #region Public Methods and Operators

    public void OnClose()
    {
        PaymentController.Instance.Close();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Runs whenever the window object is deactivated, including a close through PaymentController.
    /// </summary>
    private void OnDisable()
    {
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(
            new ToggleOverlayMessage(this, false, WindowMode.FullyModal));
    }

    private void OnEnable()
    {
        // Setup looks up each item's config by id, so PaymentController needs a config for every
        // purchasable item.
        for (var i = 0; i < Unibiller.AllPurchasableItems.Length; i++)
        {
            this.PaymentItems[i].Setup(i);
        }

        // HasPaidPremium false means a first purchase: the rabbit and bubble text show and the
        // diamond hides. Otherwise only the diamond shows and BubbleText keeps its previous text.
        var isFirstTime = !ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Settings.ISettingsManager>().Settings.HasPaidPremium;
        if (isFirstTime)
        {
            this.RabbitTransform.gameObject.SetActive(true);
            this.DiamontTransform.gameObject.SetActive(false);
            this.BubbleText.text = GalsaNia.Quatatia.Services.Loca.Get("label_firstpaymentitemdesc");
        }
        else
        {
            this.RabbitTransform.gameObject.SetActive(false);
            this.DiamontTransform.gameObject.SetActive(true);
        }

        this.BestPriceLabel.text = PaymentController.Instance.GetText("label_bestprice");
        this.Headline.text = PaymentController.Instance.GetText("payment_header");
        this.SalesTax.text = PaymentController.Instance.GetText("payment_salesTax");

        // All three labels are marked dirty after their texts change.
        this.Headline.SetDirty();
        this.SalesTax.SetDirty();
        this.BestPriceLabel.SetDirty();
    }
    
    #endregion
}
