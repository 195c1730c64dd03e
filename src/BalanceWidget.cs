/*
 * Shows the player's balance in both currencies and keeps its background fitted to it. Awake
 * subscribes to balance changes on the message bus. Each change writes the default amount to the
 * first price slot and the premium amount to the second, then asks the container to reposition.
 * Each reposition resets the background anchors. The subscription token is disposed when the
 * object is destroyed.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;

public class BalanceWidget : MonoBehaviour {
    public CurrencyLabel Current;
    public LayoutGroup CurrencyContainer;
    public UIWidget Background;
    private IMessageBus _eventBus;
    private MessageSubscriptionToken _balanceToken;

    private void Awake()
    {
        IServiceLocator locator = ServiceLocator.Instance;
        _eventBus = locator.GetService<IMessageBus>();
        _balanceToken = _eventBus.Subscribe<BalanceChanged>(OnBalanceChanged);
        CurrencyContainer.onReposition += OnCurrencyContainerResized;
    }

    private void OnDestroy()
    {
        if (_balanceToken != null) {
            _balanceToken.Dispose();
        }
    }

    private void OnBalanceChanged(BalanceChanged changedBalance) {
        Current.Price = new SimplePrice(changedBalance.NewBalance.GetBalance(Currency.Default), Currency.Default);
        Current.SecondPrice = new SimplePrice(changedBalance.NewBalance.GetBalance(Currency.Premium), Currency.Premium);
        CurrencyContainer.repositionNow = true;
    }

    private void OnCurrencyContainerResized()
    {
        Background.ResetAnchors();
    }
}
