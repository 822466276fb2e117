/*
 * Runs the input mode that is active during a drag. Start shows the cursor icon, keeps it under
 * the pointer each frame through a coroutine and asks the DragDropControle to highlight valid
 * targets. Releasing the pointer, or calling Confirm, Commit or Cancel, stops the coroutine, hides
 * the icon and clears the arrows. The dragged object, the message bus and the running flag are
 * static, so all instances share them.
 */
using System.Collections;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class DragDropDragMode: DragDropInputMode
	{
		private static Cell _currentCell;
		private Image _cursor;
		private Canvas _canvas;

		public DragDropDragMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle)
			:base(controle)
		{
			_manager = manager;
			_messageBus = messageBus;
			_draggedObject = draggedObject;
			_cursor = cursor;
			_canvas = _cursor.canvas;
		}

		public override void Start()
		{
			_running = true;
			// Positions the icon before activating it, so its first visible frame is already under
			// the pointer.
			MoveCursorToTouch();
			_cursor.gameObject.SetActive(true);
			// Runs on the cursor image's MonoBehaviour; the loop ends one frame after _running
			// turns false.
			_cursor.StartCoroutine(FollowTouch());
			HighlightObjects();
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
			Vector2 localPoint;
			// Converts the mouse position into the canvas's local space using the canvas camera,
			// then back to world space for the icon.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvas.transform as RectTransform, UnityEngine.Input.mousePosition, _canvas.worldCamera, out localPoint);
			_cursor.rectTransform.position = _canvas.transform.TransformPoint(localPoint);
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

		public override void SetDown(bool down, Cell cell)
		{
			// Releasing the pointer ends the drag: the mode stops with OK, and then CancelInput
			// may start the employee assignment mode again.
			if (!down)
			{
				_manager.InputManager.StopInputMode(InputModeStop.OK);
				_manager.CancelInput();
				_running = false;
				_manager.ResetCursor();
				ClearArrows();
			}
		}
	}

	public abstract class DragDropInputMode : IInputMode
	{
		protected static object _draggedObject;
		protected DragDropManager _manager;
		protected static IMessageBus _messageBus;
		/// <summary>
		/// Static, so clearing it on any instance stops every FollowTouch loop.
		/// </summary>
		protected static bool _running;
		protected DragDropControle _controle;

		public DragDropInputMode(DragDropControle controle)
		{
			_controle = controle;
		}

		public object DraggedObject => _draggedObject;

		public abstract void Cancel();

		public abstract void Commit();

		public abstract void Confirm();

		protected void HighlightObjects()
		{
			_controle.HighlightObjects();
		}

		protected void ClearArrows()
		{
			if (_controle.HighlightsShown)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this));
				_controle.HighlightsShown = false;
			}
		}

		public virtual void OnEntitySelected(GameEntity entity)
		{
		}

		public abstract void OnClicked(Cell cell);

		public abstract void SetCurrentCell(Cell cell);

		public bool IsHotZone(Cell cell)
		{
			return true;
		}

		public abstract void SetDown(bool down, Cell cell);

		public bool ShouldScrollAtBorder => _controle.ShouldScrollAtBorder;

		public void OnEntityHeldDown(GameEntity entity)
		{
		}

		public abstract void Start();

	}
}
