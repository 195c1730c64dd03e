using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;

/// <summary>
/// Premium currency purchases: opens and closes the payment window (PaymentGUI), holds the
/// payment packages by store item id, and passes a purchase on to the payment server
/// (PaymentCommunication) only when the store reports it as paid. The payment server grants the
/// premium currency; nothing here does.
/// </summary>
public class PaymentController : IUpdatable
{
    /// <summary>
    /// Payment type id sent to the payment server for in-app store purchases.
    /// </summary>
    private const int PayArtId = 1;

    private static PaymentController _instance;

    private int _gameId;
    private string _country;
    private int _server;
    private int _userId;
    private string _pendingItemId;
    private float _refreshNotificationsTimer;
    private IUpdater _updater;

    private PaymentController()
    {
        PaymentConfig = new Dictionary<string, VOPaymentConfig>();
    }

    public static PaymentController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PaymentController();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Extra payment logging.
    /// </summary>
    public bool DebugMode { get; private set; }

    /// <summary>
    /// Payment packages (coins, cards, bonus) by store item id, loaded from the server by Setup.
    /// </summary>
    public Dictionary<string, VOPaymentConfig> PaymentConfig { get; private set; }

    /// <summary>
    /// The payment window; looked up in the scene on Open when not set.
    /// </summary>
    public PaymentGUI Window { get; set; }

    /// <summary>
    /// Seconds until the backend notifications are fetched again (so the server's payment
    /// notification shows up after a purchase).
    /// </summary>
    public float RefreshNotificationsTimer
    {
        get
        {
            return _refreshNotificationsTimer;
        }

        set
        {
            _refreshNotificationsTimer = value;
            if (_updater == null)
            {
                SetUpdater(ServiceLocator.Instance.GetService<IUpdater>());
            }
        }
    }

    /// <summary>
    /// Sets the account and game the purchases are made for and loads the payment packages.
    /// </summary>
    public void Setup(int gameId, string country, int server, int userId, bool debugMode)
    {
        _gameId = gameId;
        _country = country;
        _server = server;
        _userId = userId;
        DebugMode = debugMode;

        UserService userService = ServiceLocator.Instance.GetService<UserService>();
        // Setup runs after every login, so the handler is attached only once.
        userService.getPaymentConfig.OnComplete -= OnPaymentConfig;
        userService.getPaymentConfig.OnComplete += OnPaymentConfig;
        userService.GetPaymentConfig();
    }

    public void Open()
    {
        if (Window == null)
        {
            Window = Object.FindObjectOfType<PaymentGUI>();
        }

        if (Window == null)
        {
            Debug.LogWarning("Payment: no payment window");
            return;
        }

        Window.gameObject.SetActive(true);
        // PaymentGUI removes the overlay again when it is disabled.
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ToggleOverlayMessage(this, true));
    }

    public void Close()
    {
        if (Window != null)
        {
            Window.gameObject.SetActive(false);
        }
    }

    public string GetText(string key)
    {
        return Loca.Get(key);
    }

    /// <summary>
    /// Buys the store item. Only a purchase the store reports as paid is sent to the payment
    /// server, and only one at a time: the next waits until DeletePenting.
    /// </summary>
    public void Purchase(string itemId)
    {
        if (_pendingItemId != null)
        {
            return;
        }

        int before = Unibiller.GetPurchaseCount(itemId);
        Unibiller.initiatePurchase(itemId);
        if (Unibiller.GetPurchaseCount(itemId) == before)
        {
            if (DebugMode)
            {
                Debug.Log("Payment: " + itemId + " was not paid");
            }

            return;
        }

        PaymentCommunication communication = PaymentCommunication.Instance;
        if (communication != null)
        {
            _pendingItemId = itemId;
            // The store stand-in gives no receipt.
            communication.StartCoroutine(communication.PaymentRequest(_userId, _gameId, _country, _server, PayArtId, itemId, string.Empty));
        }
    }

    /// <summary>
    /// Forgets the purchase sent to the payment server, once the server has answered.
    /// </summary>
    public void DeletePenting()
    {
        _pendingItemId = null;
    }

    public void SetUpdater(IUpdater updater)
    {
        _updater = updater;
        updater.AddUpdatable(this);
    }

    public bool TimedUpdate(float dtime)
    {
        _refreshNotificationsTimer -= dtime;
        if (_refreshNotificationsTimer > 0)
        {
            return true;
        }

        ServiceLocator.Instance.GetService<IBackendNotificationManager>().RefreshNotifications();
        _updater = null;
        return false;
    }

    private void OnPaymentConfig(List<VOPaymentConfig> configs)
    {
        foreach (VOPaymentConfig config in configs)
        {
            PaymentConfig[config.Identifier] = config;
        }
    }
}
