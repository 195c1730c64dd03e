using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using System.Collections;

/// <summary>
/// Notification for the daily bonus featuring bonus cards
/// </summary>
public class BonusActionNotification : AbstractNotification<BonusActionNotificationData>
{
    /// <summary>
    /// Label for the title
    /// </summary>
    public UILabel TitleLabel;

    /// <summary>
    /// Label for the text
    /// </summary>
    public UILabel TextLabel;

    /// <summary>
    /// Prefab used to show the plus icon in the middle of two cards
    /// </summary>
    public Transform PlusIconPrefab;

    /// <summary>
    /// Prefab for the card
    /// </summary>
    public Transform CardPrefab;

    /// <summary>
    /// The grid used for cards and plusses
    /// </summary>
    public UIGrid Grid;

    public UIScrollBar scrollbar;

    /// <summary>
    /// Card manager service
    /// </summary>
    private ICardManager cardManager;

    /// <summary>
    /// Local position of the grid's parent captured on the first ProcessData, restored on every
    /// later call so a reused popup starts unscrolled.
    /// </summary>
    private Vector3 initPosition;

    /// <summary>
    /// Clip offset of the parent UIPanel captured with initPosition; both must be restored together
    /// or the visible area and the content drift apart.
    /// </summary>
    private Vector2 initOffset;

    /// <summary>
    /// Data for this notification
    /// </summary>
    private BonusActionNotificationData notificationData;

    /// <summary>
    /// List of all spawned cards and plusses to be able to destroy them later
    /// </summary>
    private List<Transform> contentList;

    /// <summary>
    /// True until the first ProcessData runs; the list and the scroll origin are created only once.
    /// </summary>
    private bool init = true;

    /// <summary>
    /// Process the given notification data
    /// </summary>
    /// <param name="data">data either from notification or from translation</param>
    protected override void ProcessData(BonusActionNotificationData data)
    {
        // The first call captures the scroll origin; later calls restore it before the old content
        // is destroyed.
        if (init)
        {
            contentList = new List<Transform>();

            initPosition = Grid.transform.parent.localPosition;
            initOffset = Grid.transform.parent.GetComponent<UIPanel>().clipOffset;

            init = false;
        }
        else
        {
            Grid.transform.parent.localPosition = initPosition;
            Grid.transform.parent.GetComponent<UIPanel>().clipOffset = initOffset;
        }

        // Cards and plusses from a previous ProcessData are destroyed here, so a reused popup
        // never shows two rows.
        for (var i = 0; i < contentList.Count; i++)
        {
            Destroy(contentList[i].gameObject);
        }

        contentList.Clear();

        notificationData = data;
        cardManager = _serviceLocator.GetService<ICardManager>();
        TitleLabel.text = data.Title;

        TextLabel.text = data.Content;
        // Content is built in a coroutine because it waits for the end of the frame before
        // instantiating.
        StartCoroutine(InitContent());
    }

    /// <summary>
    /// Builds one card per id and a plus icon between each pair: 3 ids give card, plus, card, plus,
    /// card. An empty id list yields an empty row.
    /// </summary>
    private IEnumerator InitContent()
    {
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < notificationData.Cards.Count; i++)
        {
            var cardTransform = Instantiate(CardPrefab) as Transform;
            cardTransform.SetParent(Grid.transform);
            cardTransform.localScale = new Vector3(1f, 1f, 1f);
            // Lets a drag on a card scroll the parent view instead of being swallowed by the card.
            cardTransform.gameObject.AddComponent<UIDragScrollView>();
            contentList.Add(cardTransform);


            var viewModel = cardTransform.GetComponent<BoosterCardViewModel>();
            viewModel.Revealing = true;
            // Parts, Rarity and RevealedState are nulled so Refresh skips them; RevealedState is
            // activated first because Refresh will no longer touch it.
            viewModel.Parts = null;
            viewModel.Rarity = null;
            viewModel.RevealedState.gameObject.SetActive(true);
            viewModel.RevealedState = null;
            // This Refresh runs before Card is assigned below.
            viewModel.Refresh();

            var card = cardManager.GetCard(notificationData.Cards[i]);
            viewModel.Card = card;

            // No plus after the last card.
            if (i < notificationData.Cards.Count - 1)
            {
                var plus = Instantiate(PlusIconPrefab) as Transform;
                plus.SetParent(Grid.transform);
                plus.localScale = new Vector3(1f, 1f, 1f);
                plus.gameObject.AddComponent<UIDragScrollView>();
                contentList.Add(plus);
            }
        }
        
        // Grid positions children on its next update, which is why the scrollbar setup waits
        // further frames.
        Grid.repositionNow = true;
        StartCoroutine(SetupScrollbar());
    }

    private IEnumerator SetupScrollbar()
    {
        // Waits three frames so the grid reposition and the panel bounds settle before the
        // scrollbars are recalculated.
        for (var i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        scrollbar.gameObject.SetActive(true);
        Grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
    }

    protected override void OnCloseMessage(CloseCurrentPopupMessage msg)
    {
        Manager.CloseCurrentPopup();
    }

    public override void CloseInstant()
    {
        // The close callback runs before the popup is closed.
        if (_onClose != null)
            _onClose(this);

        Manager.CloseCurrentPopup();
    }

    /// <summary>
    /// Button callback
    /// </summary>
    public void OnClick()
    {
        // ClickDelegate is called without a null check, so the data must always supply one.
        notificationData.ClickDelegate(this);
    }

    protected override void AddButton(NotificationButton buttonInfo)
    {
        // unsupported
    }

    public override void AddButtons(IEnumerable<NotificationButton> buttons)
    {
        // unsupported        
    }
}
