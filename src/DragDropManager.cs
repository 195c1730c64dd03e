/*
 * Shows a cursor icon and runs one of two input modes that carry an object to a board cell:
 * drag-and-release or pick-then-click. The manager activates the registered cursor, sets its
 * sprite from the mode and starts the mode with the input manager. The mode moves the cursor with
 * the mouse each frame and publishes highlight arrows for chargeable entities. On release or click
 * it publishes a DragDropMessage with the object and cell, stops itself as a commit and hides the
 * cursor. RegisterCursor has to run before the other public calls, which read the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

public class DragDropManager
{
	private readonly IInputManager _inputManager;
	private readonly IMessageBus _messageBus;
	private DragDropCursor _cursor;

	/// <summary>
	/// Camera the modes use to turn viewport coordinates into cursor world positions.
	/// </summary>
	public Camera UICamera
	{
		get { return _cursor.UICamera; }
	}


	public DragDropManager(IInputManager inputManager, IMessageBus messageBus)
	{
		_inputManager = inputManager;
		_messageBus = messageBus;
	}

	/// <summary>
	/// Shows the cursor with the mode's icon and hands input to a drag mode that drops on button
	/// release.
	/// </summary>
	public void DoDragDrop(object draggedObject, DragDropMode mode)
	{
		_cursor.gameObject.SetActive(true);	

		_cursor.DragDropIcon.spriteName = GetIconForMode(mode);

		_inputManager.StartInputMode(new DragDropDragMode(this, _messageBus, draggedObject, _cursor.DragDropIcon));
	}

	/// <summary>
	/// Same set-up as DoDragDrop, but the started mode drops on the next cell click.
	/// </summary>
	public void DoClickClick(object draggedObject, DragDropMode mode)
	{
		_cursor.gameObject.SetActive(true);

		_cursor.DragDropIcon.spriteName = GetIconForMode(mode);

		_inputManager.StartInputMode(new DragDropClickMode(this, _messageBus, draggedObject, _cursor.DragDropIcon));
	}

	/// <summary>
	/// Only Fill has an icon; any other mode returns string.Empty.
	/// </summary>
	private string GetIconForMode(DragDropMode mode)
	{
		switch (mode)
		{
			case DragDropMode.Fill:
				return "icon_fill_object";
		}
		return string.Empty;
	}

	public void ResetCursor()
	{
		_cursor.gameObject.SetActive(false);
	}

	/// <summary>
	/// Notifies the cursor's card bar; both modes call this right after committing a drop.
	/// </summary>
	public void CancelInput()
	{
		_cursor.CardBar.InputModeCanceled();
	}

	public void RegisterCursor(DragDropCursor dragDropCursor)
	{
		_cursor = dragDropCursor;
	}

	/// <summary>
	/// Shared base of both modes. The dragged object, message bus and running flag are static, so
	/// every instance of either mode shares them, and each new mode's constructor overwrites them.
	/// </summary>
	public abstract class DragDropInputMode : IInputMode
	{
		public bool IsHotZone(Cell cell)
		{
			return true;
		}

		public bool ShouldScrollAtBorder
		{
			get { return true; }
		}

		protected IEntityManager EntityManager
		{
			get { return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager; }
		}

		protected static object _draggedObject;
		/// <summary>
		/// Null when the dragged object is not an ICard.
		/// </summary>
		public static ICard Card
		{
			get { return _draggedObject as ICard;}
		}

		protected DragDropManager _manager;
		protected static IMessageBus _messageBus;

		protected static bool _running;

		public abstract void Cancel();
		public abstract void Commit();
		public abstract void Confirm();
		public abstract void OnClicked(Cell cell);
		public abstract void SetCurrentCell(Cell cell);
		public abstract void SetDown(bool down, Cell cell);
		public abstract void Start();

		/// <summary>
		/// Collects the owners of chargeable ChargeModules among entities on the "GameObject"
		/// renderer layer and publishes them for highlight arrows. An entity with several
		/// chargeable modules is added once per module.
		/// </summary>
		protected void SpawnArrows()
		{
			var chargeModules = EntityManager.GetEntitiesOfRendererLayer("GameObject")
			                                 .SelectMany(each => each.GetModules<ChargeModule>());

			var allEntities = new List<GameEntity>();
			foreach (var chargeModule in chargeModules)
			{
				if (chargeModule.IsChargable)
				{
					allEntities.Add(chargeModule.Owner);
				}
			}

			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this, allEntities, null, null));
		}

		/// <summary>
		/// Publishes the arrow message without an entity list, pairing with SpawnArrows at each end
		/// of a mode.
		/// </summary>
		protected void ClearArrows()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this));
		}
	}

	public class DragDropDragMode : DragDropInputMode
	{
		private static Cell _currentCell;

		private UIWidget _cursor;

		public DragDropDragMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, UIWidget cursor)
		{
			_manager = manager;
			_messageBus = messageBus;
			_draggedObject = draggedObject;
			_cursor = cursor;
		}

		public override void Start()
		{
			_running = true;
			_cursor.gameObject.SetActive(true);

			// Moves the cursor once per frame until _running is cleared; the flag is checked only
			// after each frame's yield.
			_cursor.StartCoroutine(FollowTouch());

			SpawnArrows();
		}

		private IEnumerator FollowTouch()
		{
			while (_running)
			{
				yield return null;
				MoveCursorToTouch();
			}
		}

		private void MoveCursorToTouch()
		{
			var mousePos = Input.mousePosition;

			// Scales pixels to the 0–1 viewport range, e.g. x 480 on a 960-wide screen becomes
			// 0.5.
			mousePos.x = mousePos.x/Screen.width;
			mousePos.y = mousePos.y/Screen.height;

			_cursor.transform.position = _manager.UICamera.ViewportToWorldPoint(mousePos);

			//Cursor should always be on whole pixels in Screen Space
			var localPos = _cursor.transform.localPosition;
			localPos.x = Mathf.Round(localPos.x);
			localPos.y = Mathf.Round(localPos.y);
			_cursor.transform.localPosition = localPos;
		}

		public override void Confirm()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void Commit()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void Cancel()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void SetCurrentCell(Cell cell)
		{
			_currentCell = cell;
		}

		public override void OnClicked(Cell cell)
		{
		}

		/// <summary>
		/// Only the release acts: it publishes the drop for the cell under the release, stops the
		/// mode as a commit, notifies the card bar and hides the cursor and arrows.
		/// </summary>
		public override void SetDown(bool down, Cell cell)
		{
			if (!down)
			{
				// Announces the cell passed in here, the cell under the release.
				_currentCell = cell;
				_messageBus.Publish(new DragDropMessage(this, _draggedObject, _currentCell));
				_manager._inputManager.StopInputMode(InputModeStop.Commit);
				_manager.CancelInput();
				_running = false;
				_manager.ResetCursor();
				ClearArrows();
			}
		}
	}


	public class DragDropClickMode : DragDropInputMode
	{
		private UIWidget _cursor;

		private Vector3 _startTouchPos;

		public DragDropClickMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, UIWidget cursor)
		{
			_manager = manager;
			_messageBus = messageBus;
			_draggedObject = draggedObject;
			_cursor = cursor;
		}

		public override void Start()
		{
			_running = true;
			_cursor.gameObject.SetActive(true);

			_cursor.StartCoroutine(FollowTouch());

			// Records the pointer position at start; the cursor stays at the local origin set
			// below until the pointer moves away from it.
			_startTouchPos = Input.mousePosition;

			_cursor.transform.localPosition = new Vector3(0, 0, 0);

			SpawnArrows();
		}

		private IEnumerator FollowTouch()
		{
			while (_running)
			{
				yield return null;

				if (_startTouchPos != Input.mousePosition)
				{
					MoveCursorToTouch();
				}
			}
		}

		private void MoveCursorToTouch()
		{
			var mousePos = Input.mousePosition;

			mousePos.x = mousePos.x/Screen.width;
			mousePos.y = mousePos.y/Screen.height;

			_cursor.transform.position = _manager.UICamera.ViewportToWorldPoint(mousePos);

			//Cursor should always be on whole pixels in Screen Space
			var localPos = _cursor.transform.localPosition;
			localPos.x = Mathf.Round(localPos.x);
			localPos.y = Mathf.Round(localPos.y);
			_cursor.transform.localPosition = localPos;
		}

		public override void Confirm()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void Commit()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void Cancel()
		{
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}

		public override void SetCurrentCell(Cell cell)
		{
		}

		public override void SetDown(bool down, Cell cell)
		{
		}

		/// <summary>
		/// A click on any cell ends the mode the same way a release ends the drag mode.
		/// </summary>
		public override void OnClicked(Cell cell)
		{
			_messageBus.Publish(new DragDropMessage(this, _draggedObject, cell));
			_manager._inputManager.StopInputMode(InputModeStop.Commit);
			_manager.CancelInput();
			_running = false;
			_manager.ResetCursor();
			ClearArrows();
		}
	}
}
