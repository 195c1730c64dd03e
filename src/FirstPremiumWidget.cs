/*
 * Drives a widget that offers the first premium purchase and a starter package. Awake hides the
 * package, subscribes to premium payment and settings messages, and stores itself as a static
 * instance. SetupPaymentAction must run before the starter gift can be clicked, because that popup
 * reads the stored bonus data. Both click handlers publish popups whose buy action closes the
 * popup and opens the payment controller.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using UnityEngine;

public class FirstPremiumWidget : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static FirstPremiumWidget Instance;

    private IMessageBus _eventBus;
    private ISettingsManager _settingsManager;
    private VOBonusAction bonusActionData;

    public Transform Rabbit;
    public Transform StartPackage;

    private void Awake()
    {
        Instance = this;
        StartPackage.gameObject.SetActive(false);
        
        IServiceLocator locator = ServiceLocator.Instance;
        _eventBus = locator.GetService<IMessageBus>();
        _eventBus.Subscribe<PremiumPaymentSucceededMessage>(OnPremiumPaymentSucceeded);
        _eventBus.Subscribe<SettingsChangedMessage>(OnSettingsChanged);
        _settingsManager = locator.GetService<ISettingsManager>();
    }

    public void SetupPaymentAction(VOBonusAction data)
    {
        bonusActionData = data;
        Debug.Log("VOBonusAction "+data.Cards.Count);
        // The package stays hidden when the bonus action carries no cards.
        if (data.Cards.Count > 0) {
            StartPackage.gameObject.SetActive(true);
        }
    }

    private void OnPremiumPaymentSucceeded(PremiumPaymentSucceededMessage changedBalance)
    {
        // Any successful premium payment hides the whole widget, not just the rabbit.
        gameObject.SetActive(false);
    }

    private void OnSettingsChanged(SettingsChangedMessage settingsMsg)
    {
        // Shows the rabbit only while the settings say premium has not been paid.
        if (settingsMsg.Settings.HasPaidPremium == false)
        {
            Rabbit.gameObject.SetActive(true);
        }
        else
        {
            Rabbit.gameObject.SetActive(false);
        }
    }

    public void onClickRabbit()
    {

        // The cancel button gets no callback, while the second button runs OnBuyPremium.
        _eventBus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_cancel")),
                    new NotificationButton(Loca.Get("alert_button_bank_premium"), OnBuyPremium)
                    },
                    new StandardNotificationData
                    {
                        Title = Loca.Get("popup_first_premium_title"),
                        Content = Loca.Get("popup_first_premium_content"),
                        Icon = "icon_erstkaeufer_big"
                    })));
    }

    public void OnClickStarterGift()
    {
        // Needs bonusActionData from SetupPaymentAction. The coin amount replaces the ##coins##
        // placeholder, so a Coins value of 500 puts 500 into the text.
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(BonusActionNotification),
                new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok")) },
        new BonusActionNotificationData
        {
            Title = Loca.Get("label_bonusaction_title"),
            Content = Loca.Get("label_bonusaction_content").Replace("##coins##",bonusActionData.Coins+""),
            Cards = bonusActionData.Cards,
            ShowInForeignPark = true,
            Priority = PopupPriority.PRIORITY_USER_INTERACTION,
            ClickDelegate = OnBuyPremium
        }
            )));

    }

    private void OnBuyPremium(INotification notification) {
        // Hides the starter package, closes the open popup and then opens the payment window. Both
        // popups route their buy action here.
        StartPackage.gameObject.SetActive(false);

        _eventBus.Publish(new CloseCurrentPopupMessage(this));
        PaymentController.Instance.Open();
    }
}
