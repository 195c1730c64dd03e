/*
 * Shows any number of pages from an ISwipeListContentProvider by reusing a fixed set of child page
 * objects in an NGUI wrap-content scroll view. As a child scrolls more than half the strip away
 * from the centre, WrapContent moves it to the other end, and UpdateItem asks the provider to fill
 * it with the page ahead of or behind the current one. OnMove compares the child that
 * UICenterOnChild reports as closest with the stored centre, and steps the provider forward or
 * back when they differ. CheckAllItems sorts the children by position and gives each one a page
 * index relative to the centre child, hiding children whose index is past the last page. Start
 * must run before UpdateItem does anything, and UpdateItem also does nothing while a locked
 * recentre is still running.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.UI;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using System;
using System.Linq;
using UnityEngine;


namespace GalsaNia.Quatatia.Helper
{
  public class UpdatableWrapContent : UIWrapContent
  {
    /// <summary>
    /// Set from outside; when no drag is in progress, OnMove reads only its sign (positive means
    /// NEXT) and then resets it to 0, so each value affects one move.
    /// </summary>
    [HideInInspector]
    public float FastSwiperMovementDirection;

    /// <summary>
    /// Set true only at the end of Start; until then UpdateItem returns at once.
    /// </summary>
    private bool _initialized;

    [HideInInspector]
    public UICenterOnChild CenterOnChild;

    /// <summary>
    /// The child treated as centred: OnMove compares the closest child with it to detect a page
    /// change, and CheckAllItems uses its sorted position as the offset for page indices.
    /// </summary>
    private Transform _currentCenter;

    /// <summary>
    /// Last scroll direction worked out in OnMove; UpdateItem uses this instead of its own dir
    /// parameter to choose the page offset.
    /// </summary>
    private ScrollDirection _currentDirection;

    /// <summary>
    /// While true, UpdateItem returns early; OnRecenterFinished clears it when the centring
    /// animation ends.
    /// </summary>
    private bool _waitingForRecenter;
    /// <summary>
    /// Set in OnMove once the provider is on its last page and has at least two pages;
    /// UpdateAllItems then centres on the second sorted child instead of the first, and clears the
    /// flag.
    /// </summary>
    private bool _lastIndexWasActive;

    private ISwipeListContentProvider _dataProvider;

    public ISwipeListContentProvider DataProvider
    {
      get
      {
        return _dataProvider;
      }
      set
      {
        // The old provider is unsubscribed before the new one is subscribed, so a provider that
        // has been replaced no longer triggers refreshes.
        if (_dataProvider != null)
        {
          _dataProvider.OnJumpedToPage -= OnJumpedToPage;
        }

        _dataProvider = value;
        _dataProvider.OnJumpedToPage += OnJumpedToPage;

        // This fills the pages before minIndex and maxIndex are reset; those two only limit
        // WrapContent, which runs later. For example, PageCount 5 gives the range 0..4.
        UpdateAllItems(false);

        minIndex = 0;
        maxIndex = _dataProvider.PageCount - 1;
        CheckAllItems();
      }
    }

    protected override void Start()
    {
      // With culling off, the cull branches in WrapContent are skipped; CheckAllItems and
      // UpdateAllItems decide which children are active instead.
      cullContent = false;

      base.Start();

      // CenterOnChild may still be unassigned here, in which case UpdateAllItems centres on
      // mChildren[0] and does not recentre.
      UpdateAllItems(true);

      CenterOnChild = gameObject.GetComponent<UICenterOnChild>();

      // OnRecenterFinished is what clears the lock set by Recenter(true) just below.
      CenterOnChild.onFinished = OnRecenterFinished;
      _currentCenter = CenterOnChild.GetClosestChild();
      _currentCenter = mChildren[0];
      // The lock keeps UpdateItem from rewriting page content while the first centring animation
      // runs.
      Recenter(true);

      // Every swipe-list message on the shared bus comes here, but OnDragFinished acts only on
      // DRAG_FINISHED.
      ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<SwipeListMessage>(OnDragFinished);

      _initialized = true;
    }

    private void OnDragFinished(SwipeListMessage msg)
    {
      if (msg.Type == SwipeListMessage.DRAG_FINISHED)
      {
        if (CenterOnChild != null && CenterOnChild.enabled == true)
        {
          CheckAllItems();
          // If the centred child was switched off because its page is out of range, the view
          // recentres on the nearest active child without locking; otherwise it only records that
          // child.
          if (_currentCenter != null && _currentCenter.gameObject != null && _currentCenter.gameObject.activeInHierarchy == false)
          {
            _currentCenter = CenterOnChild.GetClosestChild();
            Recenter(false);
          }
          else
          {
            _currentCenter = CenterOnChild.GetClosestChild();
          }
        }
      }
    }

    /// <summary>
    /// The lock flag is stored before the null checks, so it is set even when no centring can
    /// start.
    /// </summary>
    public void Recenter(bool lockMoveUpdate)
    {
      _waitingForRecenter = lockMoveUpdate;

      if (CenterOnChild != null && _currentCenter != null)
      {
        CenterOnChild.CenterOn(_currentCenter);
      }
    }

    /// <summary>
    /// Called by UICenterOnChild when centring ends; it wraps once more so children line up with
    /// the final position, then releases the lock.
    /// </summary>
    private void OnRecenterFinished()
    {
      // one last time call wrap content
      WrapContent();

      // update the current center
      _currentCenter = CenterOnChild.GetClosestChild();

      _waitingForRecenter = false;
    }

    protected override void OnMove(UIPanel panel)
    {
      base.OnMove(panel);

      if (_dataProvider == null)
        return;

      if (mScroll.isDragging)
      {
        if (mHorizontal)
        {
          // Horizontally, negative x momentum means NEXT and positive means PREV; zero momentum
          // leaves the direction unchanged.
          if (mScroll.currentMomentum.x < 0)
          {
            _currentDirection = ScrollDirection.NEXT;
          }
          else if (mScroll.currentMomentum.x > 0)
          {
            _currentDirection = ScrollDirection.PREV;
          }
        }
        else
        {
          // Vertically, positive y momentum means NEXT, and anything else, including zero, means
          // PREV.
          if (mScroll.currentMomentum.y > 0)
          {
            _currentDirection = ScrollDirection.NEXT;
          }
          else
          {
            _currentDirection = ScrollDirection.PREV;
          }
        }
      }
      else if (FastSwiperMovementDirection != 0)
      {
        if(FastSwiperMovementDirection > 0)
        {
          _currentDirection = ScrollDirection.NEXT;
        }
        else
        {
          _currentDirection = ScrollDirection.PREV;
        }

        FastSwiperMovementDirection = 0;
      }

      // update the current center
      var c = CenterOnChild.GetClosestChild();

      // index if visible(displayed) page
      var indexIfVisible = true;

      if (c != null)
      {
        // Vertical only: when both the closest child and the stored centre hold a UITable, the
        // provider's index for the centre's table decides visibility, and a value of zero or less
        // blocks the page step below.
        if(!mHorizontal && _currentCenter != null)
        {
          var tableComponent = c.GetComponentInChildren<UITable>();

          var mCurrentCenterTable = _currentCenter.GetComponentInChildren<UITable>();
          if (tableComponent != null && mCurrentCenterTable != null)
          {
            var candidateIndex = _dataProvider.GetIndexFor(mCurrentCenterTable.gameObject);
            indexIfVisible = candidateIndex > 0;
          }
        }
      }

      // A page step needs a stored centre and a closest child that differs from it.
      if (_currentCenter != null && _currentCenter.transform != null && c != _currentCenter && c != null && indexIfVisible)
      {
        // do additional checking
        var heigherOnVerticalList = mHorizontal
                                      ? _currentCenter.transform.position.x - c.transform.position.x > 0
                                      : c.transform.position.y - _currentCenter.transform.position.y > 0;
                                      

        _currentCenter = c;

        // check wether there is a new page and if this is the case sent a message
        if(heigherOnVerticalList && _dataProvider.CurrentPageIndex > 0)
        {
          _dataProvider.PreviousPage();
          CheckAllItems();
        }
        else if(!heigherOnVerticalList && _dataProvider.CurrentPageIndex < _dataProvider.PageCount - 1)
        {
          _dataProvider.NextPage();
          CheckAllItems();
        }
      }

      // Records that the last page was reached, which UpdateAllItems uses to pick its centre
      // child.
      if(_dataProvider.PageCount >= 2 && _dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount)
      {
        _lastIndexWasActive = true;
      }

      // The page mapping is checked again on every move, even when no page step happened.
      CheckAllItems();
    }

    /// <summary>
    /// halfWidth is half the length of the whole strip. Example: itemSize 500 with 3 children gives
    /// halfWidth 750 and extents 1500, so a child 800 behind the centre jumps 1500 forward to sit
    /// 700 ahead.
    /// </summary>
    public override void WrapContent()
    {
      if (_dataProvider == null)
        return;

      var halfWidth = (itemSize * mChildren.Count) * 0.5f;
      var corners = mPanel.worldCorners;

      // Panel corners are converted into this transform's local space so they can be compared with
      // child.localPosition.
      for (int i = 0; i < 4; ++i)
      {
        var v = corners[i];
        v = mTrans.InverseTransformPoint(v);
        corners[i] = v;
      }

      var center = Vector3.Lerp(corners[0], corners[2], 0.5f);
      var allWithinRange = true;

      // These bounds are only used for culling.
      var leftBound = corners[0].x - itemSize;
      var rightBound = corners[2].x + itemSize;
      var bottom = corners[0].y - itemSize;
      var top = corners[2].y + itemSize;

      var initializing = true;

      // horizontal scroll views
      if (mHorizontal)
      {
        var extents = halfWidth*2;
        var clipOffset = mPanel.clipOffset.x;
        var transformLocalPosition = mTrans.localPosition.x;

        for (int i = 0, imax = mChildren.Count; i < imax; ++i)
        {
          Transform child = mChildren[i];
          float distance = child.localPosition.x - center.x;

          // if the child is going beyond the halfWitdh
          if (distance < -halfWidth)
          {
            var pos = child.localPosition;
            pos.x += extents;
            distance = pos.x - center.x;

            // A child wrapping forward is named CurrentPageIndex + 2, the same offset UpdateItem
            // uses for NEXT in horizontal mode; if that page is outside minIndex..maxIndex, the
            // child stays where it is.
            var page = _dataProvider.CurrentPageIndex + 2;

            if (minIndex <= page && page <= maxIndex)
            {
              child.localPosition = pos;
              UpdateItem(child, i, ScrollDirection.NEXT);
              child.name = page.ToString();
            }
            else
            {
              allWithinRange = false;
            }
          }
          // if the child is going beyond the halfWidth
          else if (distance > halfWidth)
          {
            var pos = child.localPosition;
            pos.x -= extents;
            distance = pos.x - center.x;

            // A child wrapping backward takes CurrentPageIndex - 1 and is switched back on,
            // because CheckAllItems may have hidden it.
            var page = _dataProvider.CurrentPageIndex - 1;

            if (minIndex <= page && page <= maxIndex)
            {
              child.localPosition = pos;
              UpdateItem(child, i, ScrollDirection.PREV);
              child.name = page.ToString();
              child.gameObject.SetActive(true);
            }
            else
            {
              allWithinRange = false;
            }
          }
          else if (mFirstTime)
          {
            var page = _dataProvider.CurrentPageIndex + 1;

            if (minIndex <= page && page <= maxIndex)
            {
              UpdateItem(child, i, ScrollDirection.NEXT);
            }
            else
            {
              allWithinRange = false;
            }
          }

          if (cullContent)
          {
            distance += clipOffset - transformLocalPosition;

            if (!UICamera.IsPressed(child.gameObject))
            {
              NGUITools.SetActive(child.gameObject, (distance > leftBound) && (distance < rightBound), false);
            }
          }
        }
      }
      // vertical scroll views
      else
      {
        var extents = halfWidth*2;
        var clipOffset = mPanel.clipOffset.y;
        var transformLocalPosition = mTrans.localPosition.y;

        // In vertical mode, initializing becomes true only when some child is actually moved in
        // this pass.
        initializing = false;

        for (int i = 0, imax = mChildren.Count; i < imax; ++i)
        {
          Transform child = mChildren[i];
          float distance = child.localPosition.y - center.y;

          // if the child is going beyond the halfWitdh
          if (distance < -halfWidth)
          {
            var pos = child.localPosition;
            pos.y += extents;
            distance = pos.y - center.y;

            // Page for a child wrapping upward: CurrentPageIndex - 2, or - 1 when there are more
            // than two pages. Example: PageCount 5 and current page 3 give 2; PageCount 2 and
            // current page 1 give -1, which is out of range, so the child stays.
            var page = _dataProvider.CurrentPageIndex - 2;

            if(_dataProvider.PageCount > 2)
            {
              page = _dataProvider.CurrentPageIndex - 1;
            }

            if (minIndex <= page && page <= maxIndex)
            {
              child.localPosition = pos;
              UpdateItem(child, i, ScrollDirection.PREV);
              child.name = page.ToString();
              child.gameObject.SetActive(true);
              initializing = true;
            }
          }
          // if the child is going beyond the halfWidth
          else if (distance > halfWidth)
          {
            var pos = child.localPosition;
            pos.y -= extents;
            distance = pos.y - center.y;

            var page = _dataProvider.CurrentPageIndex + 1;

            if (minIndex <= page && page <= maxIndex)
            {
              child.localPosition = pos;
              UpdateItem(child, i, ScrollDirection.NEXT);
              child.name = page.ToString();
              initializing = true;
            }
          }         
          else if (mFirstTime)
          {
            UpdateItem(child, i, ScrollDirection.NEXT);
          }
          
          if (cullContent)
          {
            distance += clipOffset - transformLocalPosition;

            if (!UICamera.IsPressed(child.gameObject))
            {
              NGUITools.SetActive(child.gameObject, (distance > bottom) && (distance < top), false);
            }
          }
        }
      }
      /*
      This mechanism prevents the scroll view's panel from being restricted within the bounds while we're wrapping content.
         PROBLEM: If the panel is restricted withing the contraints while wrapping content, there will be issues with objects going the wrong direction when you are dragging past the edge.
      */
      mScroll.restrictWithinPanel = mHorizontal ? !allWithinRange : !initializing;
    }

    /// <summary>
    /// The index and dir arguments are ignored. The page comes from CurrentPageIndex and
    /// _currentDirection: horizontally PREV is -1 and NEXT is +2, vertically PREV is -2 and NEXT is
    /// +1. CheckAllItems then works out every child again and may overwrite this content.
    /// </summary>
    protected override void UpdateItem(Transform item, int index, ScrollDirection dir)
    {
      if (!_initialized || _waitingForRecenter || _dataProvider == null || item.GetComponentInChildren<UITable>() == null)
        return;

      if(mHorizontal)
      {
        if(_currentDirection == ScrollDirection.PREV)
        {
          // swapped because of the items x rotation
          _dataProvider.UpdatePageContent(item.GetComponentInChildren<UITable>().gameObject, _dataProvider.CurrentPageIndex - 1);
        }
        else
        {
          // swapped because of the items x rotation
          _dataProvider.UpdatePageContent(item.GetComponentInChildren<UITable>().gameObject, _dataProvider.CurrentPageIndex + 2);
        }
      }
      else
      {
        if(_currentDirection == ScrollDirection.PREV)
        {
          _dataProvider.UpdatePageContent(item.GetComponentInChildren<UITable>().gameObject, _dataProvider.CurrentPageIndex - 2);
        }
        else
        {
          _dataProvider.UpdatePageContent(item.GetComponentInChildren<UITable>().gameObject, _dataProvider.CurrentPageIndex + 1);
        }
      }

      CheckAllItems();
    }
    
    /// <summary>
    /// Maps each child, sorted by position, to a page index counted from the chosen centre child.
    /// Example: centre at sorted position 1, current page 4 of 5, gives indices 3, 4 and 5; 5 is
    /// past the last page, so the third child is hidden.
    /// </summary>
    private void UpdateAllItems(bool waitingForRecenter)
    {
      // SortAlphabetically rebuilds the child list when it is missing or empty.
      if (mChildren == null || mChildren.Count == 0)
        SortAlphabetically();

      if (_dataProvider == null) 
        return;

      Transform[] pages;
      // Horizontal views sort left to right by x; vertical views sort top to bottom by descending
      // y.
      if (mHorizontal)
        pages = mChildren.ToArray().OrderBy(t => t.position.x).ToArray();// swapped because of the items x rotation 
      else
        pages = mChildren.ToArray().OrderByDescending(e => e.position.y).ToArray();

      if (pages.Length <= 0)
        return;

      if (CenterOnChild != null)
      {
        if(_lastIndexWasActive)
        {
          _currentCenter = pages.ElementAt(1);
        }
        else
        {
          _currentCenter = pages.ElementAt(0);
        }
      }
      else
      {
        _currentCenter = mChildren[0];
      }

      var offset = -Array.IndexOf(pages, _currentCenter);

      for (var i = 0; i < pages.Length; ++i)
      {
        var index = _dataProvider.CurrentPageIndex + i + offset;

        var currentPage = pages[i];

        var currentTable = currentPage.GetComponentInChildren<UITable>();

        // A child is hidden when its index is past the last page, or when it is negative while the
        // current page is the first one.
        if (index >= _dataProvider.PageCount || _dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount && index >= _dataProvider.PageCount || (_dataProvider.CurrentPageIndex == 0 && index < 0))
        {
          pages[i].gameObject.SetActive(false);
        }
        else
        {
          pages[i].gameObject.SetActive(true);
          if (currentTable != null)
          {
            _dataProvider.UpdatePageContent(currentTable.gameObject, index);
          }
        }
      }

      if (CenterOnChild != null)
      {
        Recenter(waitingForRecenter);
      }

      // The last-page flag is used once and then cleared.
      _lastIndexWasActive = false;
    }

    /// <summary>
    /// Horizontal views count from CurrentPageIndex and the centre child's sorted position.
    /// Vertical views count from the provider's index for the centre's table. Only tables whose own
    /// GameObject is active get their content refreshed.
    /// </summary>
    private void CheckAllItems()
    {
      if (_dataProvider == null)
        return;
      
      if (mHorizontal)
      {
        var pages = mChildren.ToArray().OrderBy(t => t.position.x).ToArray();
        // If _currentCenter is not among the children, IndexOf returns -1 and the offset becomes
        // +1.
        var offset = -Array.IndexOf(pages, _currentCenter);

        for (var i = 0; i < pages.Length; ++i)
        {
          var index = (_dataProvider.CurrentPageIndex + i + offset);
          var currentPage = pages[i];
          var currentTable = currentPage.GetComponentInChildren<UITable>();

          if(index >= _dataProvider.PageCount || (_dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount && index >= _dataProvider.PageCount) || (_dataProvider.CurrentPageIndex == 0 && index < 0))
          {
            pages[i].gameObject.SetActive(false);
          }
          else
          {
            pages[i].gameObject.SetActive(true);
            if(currentTable != null && currentTable.gameObject.activeSelf)
            {
              _dataProvider.UpdatePageContent(currentTable.gameObject, index);
            }
          }
        }
      }
      else
      {
        var pages = mChildren.ToArray().OrderByDescending(e => e.position.y).ToArray();
        // update the current center
        var c = CenterOnChild.GetClosestChild();

        if (c != null && _currentCenter != null)
        {
          var tableComponent = c.GetComponentInChildren<UITable>();

          var mCurrentCenterTable = _currentCenter.GetComponentInChildren<UITable>();

          // A centred child without a UITable, or int.MaxValue from the provider, falls back to
          // the current page.
          var index = mCurrentCenterTable != null ? _dataProvider.GetIndexFor(mCurrentCenterTable.gameObject) : int.MaxValue;

          if(index == int.MaxValue)
          {
            index = _dataProvider.CurrentPageIndex;
          }

          // Example: children sorted top to bottom as A, B, C with B as centre (offset 1) and
          // provider index 3 give pages 2, 3 and 4.
          var offset = Array.IndexOf(pages, _currentCenter);

          for (var i = 0; i < pages.Length; ++i)
          {
            var pageIndex = (index + i - offset);
            var currentPage = pages[i];
            var currentTable = currentPage.GetComponentInChildren<UITable>();

            if(pageIndex >= _dataProvider.PageCount || (_dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount && pageIndex >= _dataProvider.PageCount) || (_dataProvider.CurrentPageIndex == 0 && pageIndex < 0))
            {
              pages[i].gameObject.SetActive(false);
            }
            else
            {
              pages[i].gameObject.SetActive(true);
              if(currentTable != null && currentTable.gameObject.activeSelf)
              {
                _dataProvider.UpdatePageContent(currentTable.gameObject, pageIndex);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A jump to a page rebuilds every child, checks the mapping again, then recentres with
    /// UpdateItem locked until the animation ends.
    /// </summary>
    void OnJumpedToPage(object sender, EventArgs e)
    {
      UpdateAllItems(true);
      CheckAllItems();
      Recenter(true);
    }

    #region Public methods

    /// <summary>
    /// Returns the position in the child list (-1 if not found), not the page index.
    /// </summary>
    public int GetIdOfPage(Transform page) 
    {
      return Array.IndexOf(mChildren.ToArray(), page);
    }

    /// <summary>
    /// Returns the first UITable object under the centre, including inactive ones; otherwise it
    /// creates and returns a new empty GameObject in the scene, never null.
    /// </summary>
    public GameObject GetCurrentVisiblePage()
    {
      if (_currentCenter)
      {
        var tables = _currentCenter.GetComponentsInChildren<UITable>(true);
        if (tables.Length > 0)
          return _currentCenter.GetComponentsInChildren<UITable>(true).First().gameObject;
        return new GameObject();
      }
      return new GameObject();
    }
  #region Helper methods

    /// <summary>
    /// NGUI's worldCorners[1] is the panel's top-left corner, so this returns the child nearest the
    /// top of the parent panel, which must have a UIPanel.
    /// </summary>
    public Transform GetCurrentVerticalPage()
    {
      var pWorldCorners = transform.parent.GetComponent<UIPanel>().worldCorners;

      return CalcClosestPageTo(pWorldCorners[1]);
    }

    /// <summary>
    /// Linear scan by world distance; on a tie the earlier child wins, and the result is null when
    /// there are no children.
    /// </summary>
    private Transform CalcClosestPageTo(Vector3 targetPosition)
    {
      Transform closestTransform = null;
      float closestDistance = float.MaxValue;

      foreach (Transform pageTransform in mChildren)
      {
        var distance = Vector3.Distance(pageTransform.position, targetPosition);
        if (distance < closestDistance)
        {
          closestDistance = distance;
          closestTransform = pageTransform;
        }
      }
      return closestTransform;
    }

    #endregion

    #endregion
  }
}
