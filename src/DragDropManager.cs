/*
 * Starts and ends drag-and-drop interactions. DoDragDrop stores the dragged data in the static
 * ItemBeingDragged, puts its sprite on the registered cursor icon and switches the input manager
 * into a DragDropDragMode. If an EmployeeAssignmentInputMode is running at that moment, its
 * employee is remembered so CancelInput can start that mode again after the drop. The cursor must
 * be registered through RegisterCursor, which DragDropCursor does in Awake, before any drag
 * starts.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park;

public class DragDropManager
{
	/// <summary>
	/// Static, so the current drag can be read without a manager reference; DoDragDrop sets it and
	/// OnEndDrag clears it.
	/// </summary>
	public static IDragObjectDataProvider ItemBeingDragged;
	private readonly GalsaNia.Core.Game.Input.IInputManager _inputManager;
	private readonly IMessageBus _messageBus;
	private DragDropCursor _cursor;
	private EmployeeDataProvider _selectedEmployee;

	public DragDropManager(GalsaNia.Core.Game.Input.IInputManager inputManager, IMessageBus messageBus)
	{
		_inputManager = inputManager;
		_messageBus = messageBus;
	}

	public GalsaNia.Core.Game.Input.IInputManager InputManager => _inputManager;

	public void DoDragDrop(IDragObjectDataProvider data)
	{
		// Data without a drag source starts nothing and leaves ItemBeingDragged unchanged.
		if (data.DragSource == null)
		{
			return;
		}

		ItemBeingDragged = data;
		StartInputMode(data.DragSource, data.Sprite, data.DragControle);
	}

	private void StartInputMode(object draggedObject, Sprite sprite, DragDropControle controle = null)
	{
		// Dereferences _cursor, so RegisterCursor must already have run.
		_cursor.DragDropIcon.sprite = sprite;
		if (controle == null)
		{
			controle = new DragDropControle(draggedObject);
		}

		// Read before the new drag mode replaces the current mode; after that the assignment mode
		// is no longer the current one.
		if (_inputManager.GetCurrentInputMode() is EmployeeAssignmentInputMode)
		{
			_selectedEmployee = (_inputManager.GetCurrentInputMode() as EmployeeAssignmentInputMode).SelectedEmployee;
		}
		else
		{
			_selectedEmployee = null;
		}

		_inputManager.StartInputMode(new DragDropDragMode(this, _messageBus, draggedObject, _cursor.DragDropIcon, controle));
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
		ParkInputComponent.Instance.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		ParkInputComponent.Instance.OnEndDrag(eventData);
		ItemBeingDragged = null;
	}
	
	public void ResetCursor()
	{
		// Moves the icon to 3000,3000 and hides the cursor object; DragDropDragMode.Start moves
		// the icon back under the pointer before showing it again.
		_cursor.DragDropIcon.rectTransform.position = new Vector3(3000, 3000, 0);
		_cursor.gameObject.SetActive(false);
	}

	public void CancelInput()
	{
		// Does nothing when no employee was captured at drag start; otherwise it starts a new
		// assignment mode for that employee.
		if (_selectedEmployee != null)
		{
			_inputManager.StartInputMode(new EmployeeAssignmentInputMode(_selectedEmployee, _inputManager, _messageBus, ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Sound.ISoundManager>()));
		}
	}

	public void RegisterCursor(DragDropCursor dragDropCursor)
	{
		_cursor = dragDropCursor;
	}
}
