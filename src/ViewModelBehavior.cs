/*
 * Base view-model component with lifecycle hooks, subscription cleanup, a repeating timer and
 * popups. Awake runs registerServices and then OnAwake. Each enable runs Init and schedules
 * LateInit 0.1 s later. Each disable runs DeInit, which stops the timer, and then disposes every
 * subscription token added since the last disable. Subscriptions therefore last one enable cycle
 * and belong in Init.
 */
using UnityEngine;
using System.Collections;
using GalsaNia.Core.Utils;
using GalsaNia.Core.DataBinding;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

public class ViewModelBehavior : MonoBehaviour, IViewModel
{
    protected IMessageBus _bus;
    protected IServiceLocator _serviceLocator;
    private List<MessageSubscriptionToken> _tokens;
    /// <summary>
    /// Read on every wait, so a later StartTimer call also changes the interval of a loop that is
    /// already running.
    /// </summary>
    private float _timerInterval;

    public virtual void OnAwake()
    {
    }

    protected virtual void Init()
    {

    }

    protected virtual void LateInit()
    {

    }

    protected virtual void DeInit()
    {
        StopTimer();
    }

    void Awake()
    {
        registerServices();
        OnAwake();
    }

    protected virtual void OnEnable()
    {
        Init();

        // StartCoroutine needs an active object, so the delayed LateInit is scheduled only when
        // activeSelf is true.
        if (gameObject.activeSelf)
        {
            StartCoroutine(TriggerLateInit());
        } else
        {
            Logger.Log("Tried to start Coroutine but gameobject is not active: " + gameObject.name, LogLevel.WARNING);
            TriggerLateInit();
        }

    }

    IEnumerator TriggerLateInit()
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 LateInit waits until time
        // runs again.
        yield return new WaitForSeconds(0.1f);
        LateInit();
    }

    void OnDisable()
    {
        // DeInit runs before the tokens are disposed, and clearing the list lets the next enable
        // cycle start with no tokens.
        DeInit();

        if (_tokens != null)
        {
            foreach (var token in _tokens)
            {
                token.Dispose();
            }
            _tokens.Clear();
        }
    }

    /// <summary>
    /// The coroutine is started by name so StopTimer can stop it by the same name; the first tick
    /// comes after the given number of seconds.
    /// </summary>
    protected void StartTimer(float seconds)
    {
        _timerInterval = seconds;
        StartCoroutine("TimerEvent");
    }

    protected void StopTimer()
    {
        StopCoroutine("TimerEvent");
    }

    protected virtual void OnTimerTick()
    {

    }

    /// <summary>
    /// Loops until StopTimer or disabling the component ends it.
    /// </summary>
    IEnumerator TimerEvent()
    {
        while (true)
        {
            yield return new WaitForSeconds(_timerInterval);
            OnTimerTick();
        }
    }

    /// <summary>
    /// The list is created on first use.
    /// </summary>
    protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
    {
        if (_tokens == null)
        {
            _tokens = new List<MessageSubscriptionToken>();
        }
        _tokens.Add(token);
    }

    // ViewModel has no boot process. All services have to be set already. Otherwise this method has to be overwritten in the
    // inheriting class or the code has to be moved to LateInit.
    protected virtual void registerServices()
    {
        _serviceLocator = ServiceLocator.Instance;
        _bus = _serviceLocator.GetService<IMessageBus>();
    }

    /// <summary>
    /// The title defaults to the localised general error text and the icon to "error". There is a
    /// single OK button with a null action, and the popup is published on _bus, which must already
    /// be set by registerServices.
    /// </summary>
    protected void ShowPopup(string text, string title = null, string icon = "error")
    {
        StandardNotificationData data = new StandardNotificationData()
        {
            Title = title == null ? Loca.Get("general_error") : title,
            Content = text,
            Icon = icon
        };


        var standardPopup = new NotificationConfig(
                            typeof(StandardNotification),
                            new[] 
                            {
                                new NotificationButton(Loca.Get("alert_button_ok"), null)
                            }, data);

        _bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, standardPopup));
    }

}
