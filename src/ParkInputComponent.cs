/*
 * Turns pointer input over the park into view scrolling, clicks, context menus and cell events for
 * the input manager. It registers itself as the default input mode and as the world view, and
 * projects the pointer onto the ground plane y = 0 to get world positions and cells. A drag either
 * pans the view or is forwarded as down, current and up cell events, depending on whether the
 * active input mode handles the cell. Update applies inertia and a pull back toward the park
 * bounds. Focus messages from the bus recenter the view.
 */
using Assets;
using GalsaNia.Core.Application;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using Galsania.Quatatia.Input.Scripts;
using System;
using System.Linq;
using UnityEngine;

public class ParkInputComponent 
: MonoBehaviour
, IInputMode
, IWorldPositionProvider
, IViewModel
{
    /// <summary>
    /// Keeps the per-frame drag velocities from the last _dtMax seconds. When a drag ends it
    /// averages them into a floating velocity, which then decays each frame so the motion glides on
    /// after release.
    /// </summary>
    private class InertiaScrolling
    {
      private readonly float _dragNormPerSecond;
      private readonly float _dtMax;
      private readonly float _minSqrMagnitude;
      private readonly System.Collections.Generic.Queue<double> _ts;
      private readonly System.Collections.Generic.Queue<Vector3> _dragsTimeNormalized;
      private Vector3 _dragNow;
      private Vector3 _floatNowTimeNormalized;
      private double _tAbsulute;
      private bool _dragging;
      private float _dt;

      public InertiaScrolling(float dragNormPerSecond, float dtMax, float minMagnitude){
        _ts = new System.Collections.Generic.Queue<double>();
        _dragsTimeNormalized = new System.Collections.Generic.Queue<Vector3>();

        _dragNormPerSecond = dragNormPerSecond;
        _dtMax = dtMax;
        _minSqrMagnitude = minMagnitude * minMagnitude;
      }

      /// <summary>
      /// Order matters here. New samples are queued and old ones pruned before the release check,
      /// and _dragging still holds the previous frame's state at that point. As a result, the
      /// release frame builds the velocity without decaying it.
      /// </summary>
      public void Update(bool dragging, Vector3 drag, float dTime){
        _dt = dTime;
        _tAbsulute = _tAbsulute + dTime;
        if(dragging){Enqueue(drag, dTime);}
        ClearOldDrags();
        if(_dragging && ! dragging){InitializeFloatingData();}
        if(!_dragging){ApplyDrag(dTime);}
        _dragging = dragging;
        _dragNow = drag;
      }

      private void ApplyDrag(float dTime){
        // Linear decay: with the factor 3 used here and a 0.02 s frame, the velocity is scaled by
        // 0.94 each frame.
        _floatNowTimeNormalized = _floatNowTimeNormalized * (1-dTime * _dragNormPerSecond);

      }

      private void InitializeFloatingData(){
        _floatNowTimeNormalized = new Vector3(0, 0, 0);
        // The count is taken before the loop empties the queues, so the sum is the mean velocity.
        // With no samples it stays zero.
        var count = _ts.Count;
        while(_ts.Count > 0){
          var d = _dragsTimeNormalized.Dequeue();
          _ts.Dequeue();

          _floatNowTimeNormalized = _floatNowTimeNormalized + (d / count);
        }
      }

      private void Enqueue(Vector3 drag, float dTime){
        _ts.Enqueue(_tAbsulute);
        _dragsTimeNormalized.Enqueue(drag / dTime);
      }

      public Vector3 GetDrag(){
        // While dragging, the raw drag passes through. Afterwards the result is the velocity times
        // the last frame time, set to zero once its squared length falls under the threshold.
        return _dragging
        ? _dragNow
        : ( _floatNowTimeNormalized * _dt ).sqrMagnitude < _minSqrMagnitude
          ? new Vector3(0, 0, 0)
          : _floatNowTimeNormalized * _dt;
      }

      private void ClearOldDrags(){
        while(_ts.Count > 0 && _ts.Peek() < _tAbsulute - _dtMax){
          _ts.Dequeue();
          _dragsTimeNormalized.Dequeue();
        }
      }

      public void Reset(){
        _floatNowTimeNormalized = new Vector3(0, 0, 0);
      }
    }


    public Camera mainCamera;
    public float camSpeed;

    private Vector3 _dragStartWorld;
    
    private bool _scrolling;

  private IInputManager _inputManager;
  private bool _scrollingActive;
  private IMessageBus _bus;
  private InertiaScrolling _inertiaScrolling = new InertiaScrolling(3, 0.25f, 0);
  private IInstanceManager _instanceManager;

  public ContextMenuBase ContextMenu;

    void IInputMode.Cancel() {
        _scrollingActive = false;
    }

    void IInputMode.Confirm() {
    }

    void IInputMode.Commit() {
        _scrollingActive = false;
    }

    void IInputMode.SetCurrentCell(Cell cell) {
    }

    void IInputMode.SetDown(bool down, Cell cell) {
    }

    void IInputMode.OnClicked(Cell cell) {
    }

    bool IInputMode.IsHotZone(Cell cell) {
        return true;
    }

    void IInputMode.Start() {
        _scrollingActive = true;
    }

    void Awake() {
        _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
        // NGUI's UICamera sends pointer events that hit no UI to this object, which is how
        // OnPress, OnClick, OnDrag and the other handlers here get called.
        UICamera.fallThrough = this.gameObject;

        _inputManager = ServiceLocator.Instance.GetService<IInputManager>();
        _inputManager.SetDefaultInputMode(this);
        _inputManager.StopInputMode(InputModeStop.Blocked);
        _inputManager.WorldView = this;
        
        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _bus.Subscribe<FocusMessage>(OnFocus);
        _bus.Subscribe<FocusTransformMessage>(OnFocusTransform);
    }

    private void OnFocusTransform(FocusTransformMessage obj)
    {
      FocusWorldPosition(obj.Target);
    }

    private void FocusWorldPosition(Vector3 position){
        var old = GetCurrentWorldViewPosition();
        // Adds to this transform's x and z the offset from the ground point at the viewport centre
        // to the target, keeping the height. Inertia is reset so that no leftover glide is added
        // on later Updates.
        transform.localPosition = new Vector3(
            transform.localPosition.x + position.x - old.x,
            transform.localPosition.y,
            transform.localPosition.z + position.z - old.z);
        _inertiaScrolling.Reset();
    }
    
    void OnFocus(FocusMessage obj)
    {
        var cell = GetCurrentViewedCell();
        // Cell Y is minus world z, so the z term uses current minus target. Moving from cell (3,4)
        // to (5,6) adds 2 to x and subtracts 2 from z.
        transform.localPosition = new Vector3(
            transform.localPosition.x + obj.Cell.X - cell.X,
            transform.localPosition.y,
            transform.localPosition.z + cell.Y - obj.Cell.Y);
        _inertiaScrolling.Reset();
    }

    private void OnHover(bool isOver) {
    }

    private void OnPress(bool isDown)
    {
      if(isDown){
        _inertiaScrolling.Reset();
      }
    }

    private void OnClick()
    {
      ContextMenu.Hide();
      // Must run before the message is built, because GetCurrentCell refreshes _currentRay from
      // the pointer.
      var cell = GetCurrentCell();
      var message = new HitTestMessage(this, _currentRay);

      _bus.Publish(message);
      if(message.Handled){return;}

      // Another input mode is running, so the click is replayed to it as a full down, move, up and
      // click sequence on one cell, instead of selecting an entity or opening a menu.
      if (!_inputManager.IsDefaultInputMode())
      {

        _inputManager.InjectDown(cell);
        _inputManager.InjectCurrentCell(cell);
        _inputManager.InjectUp(cell);
        _inputManager.InjectClicked(cell);

        WriteWorldPosToInputManager();
        return;
      }

      if(message.Entities.Any()){
        _inputManager.EntitySelected(message.Entities.First());
      }

      // Context menus open only in the default mode, only while scrolling is active, and only when
      // the current instance is the Own instance.
      if (_scrollingActive
      && _instanceManager.Current == _instanceManager.Own
      )
      {

        // Search order: first the entities hit by the ray, then entities of the GameObject render
        // layer whose click area or occupied cells contain the clicked cell, then static entities
        // occupying it. The first match gets the menu.
        var entities = message.Entities.Where(e => e.HasModule<IContextMenuButtonProvider>())
          .ToArray();
        var entity = entities.Count() > 0
        ? entities.First()
        : null;
        if (entity == null)
        {
            var cached = _instanceManager.Current.EntityManager.GetEntitiesOfRendererLayer("GameObject")
                .Where(e => e.HasModule<IContextMenuButtonProvider>());
              entity = cached.FirstOrDefault(
                each =>
                {
                  if (each.HasModule<IConstrainedClickArea>())
                  {
                    var module = each.GetModule<IConstrainedClickArea>();
                    return module.IsClickableCell(cell);
                  }
                  else
                  {
                    return each.Spatial.OccupiedCells.Contains(cell);
                  }
                }
              );
        }

        if(entity == null){
          var values = _instanceManager.Current.EntityManager.GetStaticEntities().Where(
            e => e.HasModule<IContextMenuButtonProvider>());
          entity = values.FirstOrDefault(
            each =>
            {
              return each.HasModule<IStaticEntity>() && each.GetModule<IStaticEntity>().OccupiedCells.Contains(cell);
            }
          );
        }
        if (entity != null)
        {
          ContextMenu.Show(entity, cell);
        }
      }

    }

    private void WriteWorldPosToInputManager()
    {
        _inputManager.HandledTouchX = _currentWorldPos.x;
        _inputManager.HandledTouchY = -_currentWorldPos.z;
    }

    private void OnDoubleClick()
    {
      var cell = GetCurrentCell();
      if (_inputManager.Handles(cell)) {
        _inputManager.InjectDoubleClick(cell);
      }
      WriteWorldPosToInputManager();
    }

    private void OnDragStart()
    {
        var cell = GetCurrentCell();
        var handlingCell = _inputManager.Handles(cell);
        if (handlingCell){
              _inputManager.InjectDown(cell);
              _inputManager.InjectCurrentCell(cell);
              WriteWorldPosToInputManager();
        }

        // When the active mode handles the cell and scrolling is off, the drag belongs to that
        // mode and no panning starts.
        if (handlingCell && !_scrollingActive)
            return;

      _scrolling = true;
      SnapshotPosition();
      ContextMenu.Hide();
    }

    private Vector3 _currentDrag;
    private void OnDrag(Vector2 delta)
    {
        GetCurrentWorldPos();

        if (_scrolling) {
          
            // The ground offset of the pointer since the drag began. Update subtracts it from this
            // transform and then clears it, so only frames that get a drag event move the view.
            Vector3 drag = _currentWorldPos - _dragStartWorld;
            _currentDrag = drag;
            _borderScroll = Vector3.zero;
        }
        else 
        {
            var cell = GetCurrentCell();
            _inputManager.InjectCurrentCell(cell);
            WriteWorldPosToInputManager();
            var viewPoint = mainCamera.ScreenToViewportPoint(Input.mousePosition);
            _borderScroll =
            !_inputManager.SchouldScrollAtBorder
            ? Vector3.zero
            : GetBorderScroll(viewPoint);
        }
    }
    const float ScrollLimitMod = 7;
    const int
        EntranceScrollLimitMod = 7,
        BorderScrollLimitMod = -5;
    
    private const float MaxBorderScrollCellsPerSecond = 50,
        MinBorderScrollDistanceFromCenter = .25f;
    private const float
        MBorderScroll = 200,
        CBorderScroll = -50;

    private static readonly float HalfSqrt2 = (float) ( .5 * Math.Sqrt(2) );


    private Vector3 GetBorderScroll(Vector3 viewportPoint)
    {
        // For each axis the speed is max(0, -50 + 200·|p|): zero within a quarter viewport of the
        // centre, rising to 50 at the edge. Both axes are then rotated 45° into world x and z.
        // With the pointer at the right edge, p.x is 0.5, so x is -50 and y is 0, giving dx = dy ≈
        // -35.4.
        var p = new Vector3(viewportPoint.x - 0.5f, viewportPoint.y - 0.5f, 0);
        var x = -Math.Sign(p.x) * Math.Max(0, CBorderScroll + Math.Abs(p.x) * MBorderScroll);
        var y = Math.Sign(p.y) * Math.Max(0, CBorderScroll + Math.Abs(p.y) * MBorderScroll);
        var dx = x * HalfSqrt2 + y * HalfSqrt2;
        var dy = x * HalfSqrt2 - y * HalfSqrt2;
        return new Vector3(dx, 0, dy);
    }

    public void ForceCurrentCellUpdate()
    {
        var cell = GetCurrentCell();
        if (_inputManager.Handles(cell)) {
            _inputManager.InjectCurrentCell(cell);
        }
    }

    private void OnDragEnd() {
        if (_inputManager.Handles(GetCurrentCell())) {
            _inputManager.InjectUp(GetCurrentCell());
        }
        _scrolling = false;
        _borderScroll = Vector3.zero;
    }

    private void SnapshotPosition() {
        GetCurrentWorldPos();

        _dragStartWorld = _currentWorldPos;
    }

    private Cell GetCurrentViewedCell() {
        var p = GetCurrentWorldViewPosition();
        // Floor maps world (3.7, 0, -2.2) to cell (3, 2), and x = -0.5 to column -1.
        return Cell.GetCell((int)Mathf.Floor(p.x),(int)Mathf.Floor(-p.z));
    }

    private Cell GetCurrentCell()
    {
        GetCurrentWorldPos();
        var cell = Cell.GetCell((int)Mathf.Floor(_currentWorldPos.x), (int)Mathf.Floor(-_currentWorldPos.z));
        return cell;
    }

    private Ray _currentRay;
    private Vector3 _currentWorldPos;
    private void GetCurrentWorldPos() {
        Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);
        this._currentRay = cameraRay;
        // Distance along the ray to the ground plane y = 0: an origin height of 10 and a direction
        // y of -0.5 give 20.
        float dist = -cameraRay.origin.y / cameraRay.direction.y;
       
        Vector3 worldPos = cameraRay.GetPoint(dist);
        _currentWorldPos = worldPos;
    }

    public Cell GetCurrentWorldViewCell() {
        var p = GetCurrentWorldViewPosition();
        // These casts truncate toward zero rather than flooring, so for x between -1 and 0 this
        // gives column 0 where GetCurrentViewedCell gives -1.
        return Cell.GetCell(
            (int)p.x,
            (int)-p.z);
    }
    
    private Vector3 GetCurrentWorldViewPosition(){
        var cameraRay = mainCamera.ViewportPointToRay(new Vector3(.5f, .5f, 0));
        var dist = -cameraRay.origin.y / cameraRay.direction.y;
        return cameraRay.GetPoint(dist);
    }

    private Vector3 _borderScroll;
    public bool ShouldScrollAtBorder {
        get {
            return false;
        }
    }

    public void Update() {
      // Inertia sees this frame's drag first. The combined inertia and border motion is then
      // subtracted, and _currentDrag is cleared so that a frame without a drag event adds nothing.
      // The bounds pull runs last.
      _inertiaScrolling.Update(_scrolling, _currentDrag, Time.deltaTime);

      var borderScoll = _borderScroll * Time.deltaTime;
      var drag = _inertiaScrolling.GetDrag() + borderScoll;

      transform.localPosition = transform.localPosition - drag;
      _currentDrag = new Vector3(0, 0, 0);
      LimitScrolling();

    }

    private void LimitScrolling()  {
        // Bounds apply only when no drag is in progress, so the view can be dragged past them and
        // is pulled back afterwards.
        if (_scrolling) {
            return;
        }
        var val = GetCurrentWorldViewPosition();

        var initialX = val.x;
        var initialY = -val.z;
        var parkData = _instanceManager.Current.ParkManager.ParkData;

        if (parkData == null) {
            return;
        }

        // BorderScrollLimitMod -5 lets the view centre go 5 cells past the left, right and top
        // edges before a pull starts. The bottom check uses ScrollLimitMod 7 instead, so its pull
        // starts 7 cells inside that edge.
        float dx = Mathf.Min(0, initialX - BorderScrollLimitMod - parkData.cell_x);
        if (Math.Abs(dx) <= float.Epsilon) {
            dx = Mathf.Max(0, initialX + BorderScrollLimitMod - (parkData.cell_x + parkData.cell_width));
        }
        float dy = Mathf.Min(0, initialY - BorderScrollLimitMod - parkData.cell_y);
        if (Math.Abs(dy) <= float.Epsilon) {
            dy = Mathf.Max(0, initialY + ScrollLimitMod - (parkData.cell_y + parkData.cell_height));
        }
        if (Math.Abs(dx) <= float.Epsilon && Math.Abs(dy) <= float.Epsilon)
        {
            return;
        }
        var drag = new Vector3(dx, 0, -dy);
        // The pull is proportional to the overshoot. Being 3 cells past the left edge moves x by
        // +3·7·deltaTime, about 0.35 at 60 fps, so the return eases out as it nears the edge.
        transform.position = transform.position + (-drag) * Time.deltaTime * ScrollLimitMod;
    }
} 
