/*
 * Button handlers for the main menu. Each publishes a Navigate Show message for one window type on
 * the message bus fetched in Awake. Shop, bank, booster and friends open as RessourcesUsable, and
 * the others open FullyModal. OpenPayment skips the bus and opens the payment controller directly.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Achievements.Scripts;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class MenuButtons : MonoBehaviour
{
    protected IMessageBus _bus;

    /// <summary>
    /// The bus is fetched here, so the handlers rely on Awake having run first.
    /// </summary>
    private void Awake()
    {
        IServiceLocator serviceLocator = ServiceLocator.Instance;
        _bus = serviceLocator.GetService<IMessageBus>();
    }

    public void openShopWindow()
    {
        _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
    }

    public void openBankWindow()
    {
        _bus.Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
    }

    public void openAdvisorWindow()
    {
        _bus.Publish(new Navigate(this, typeof(AdvisorWindow), NavigateAction.Show, WindowMode.FullyModal));
    }

    public void OpenBoosterWindow()
    {
        _bus.Publish(new Navigate(this, typeof(BoosterWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
    }

    public void OpenAchievementsWindow()
    {
        _bus.Publish(new Navigate(this, typeof(AchievementWindow), NavigateAction.Show, WindowMode.FullyModal));
    }

    public void OpenFriendsWindow()
    {
        _bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
    }

    public void OpenSettingsWindow()
    {
        _bus.Publish(new Navigate(this, typeof(SettingsWindow), NavigateAction.Show, WindowMode.FullyModal));
    }

    public void OpenShopWindowLibrary()
    {
        // The only handler that passes a window action: a ShopWindowAction with IsOpenLibrary set,
        // so the shop opens on its library.
        _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ShopWindowAction() { IsOpenLibrary = true }));
    }

    public void OpenTradeWindow()
    {
        _bus.Publish(new Navigate(this, typeof(TradeWindow), NavigateAction.Show, WindowMode.FullyModal));
    }

    public void OpenStatisticsWindow()
    {
        // The only handler that also passes the extra arguments: no window action and false.
        _bus.Publish(new Navigate(this, typeof(StatisticsWindow), NavigateAction.Show, WindowMode.FullyModal, null, false));
    }

    public void OpenPayment()
    {
        // Opens payment the same way BankWindow.BuyPremium does, but without closing any window
        // first.
        PaymentController.Instance.Open();
    }
}
