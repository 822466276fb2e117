/*
 * Turns Unity pointer events on the park view into camera scrolling, entity selection, hold-down,
 * drop and ground-click actions, and acts as the input manager's default input mode and world
 * view. The pointer's screen position is projected onto the y = 0 plane, and grid cells are taken
 * as (x, -z) of that point. A drag goes to the input manager when it handles the cell under the
 * pointer, and scrolls the camera when it doesn't or when scrolling is active. Each frame, Update
 * feeds the drag and border scroll through InertiaScrolling and moves the camera's parent, clamped
 * to the accessible park bounds. Bus messages set interactable filters, the allowed-input bitmask
 * and focus targets, and focus moves are LeanTween tweens that repeat until the camera is within 5
 * units of the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Application;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;

using UnityEngine;
using UnityEngine.EventSystems;

public class ParkInputComponent : MonoBehaviour, IViewModel, IInputMode, IWorldPositionProvider, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
                                  IDropHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Supplies the main camera and the normalized zoom that scales Margin when offsets are
    /// clamped.
    /// </summary>
    public CameraComponent CameraComponent;
    /// <summary>
    /// Padding around the view, multiplied by normalized zoom in _ClampedOffset, so the visible
    /// edges stay inside the accessible bounds.
    /// </summary>
    public Margin          Margin;

    /// <summary>
    /// Seconds the pointer must stay down on one entity before a hold-down fires.
    /// </summary>
    private const float HoldDownTriggerTime         = 0.5f;
    private const float MaxBorderScrollCellsPerSecond     = 50f;
    private const float MinBorderScrollDistanceFromCenter = .25f;
    /// <summary>
    /// Linear ramp used by GetBorderScroll: speed = max(0, -50 + 200 * distance from viewport
    /// center), so it is zero until the pointer is more than 0.25 from center and reaches 50 at the
    /// edge (0.5).
    /// </summary>
    private const float MBorderScroll = 200f;
    private const float CBorderScroll = -50f;

    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one exposed.
    /// </summary>
    public static ParkInputComponent Instance;

    /// <summary>
    /// Glide decays by 3 per second, drag samples older than 0.25 s are ignored, and a minimum
    /// magnitude of 0 keeps any nonzero glide.
    /// </summary>
    private readonly InertiaScrolling _inertiaScrolling = new InertiaScrolling(3f, .25f, 0f);

    /// <summary>
    /// Shared buffer for RaycastAll in click and pointer-down handling; cleared before each use.
    /// </summary>
    private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();
    /// <summary>
    /// Velocity per second; UpdateDragging multiplies it by deltaTime before applying it.
    /// </summary>
    private          Vector3             _borderScroll;
    private IMessageBus _bus;
    /// <summary>
    /// Bitmask of InputInterpretTypes, tested with &amp; against BASIC, HOLD_DOWN and DRAG_DROP and
    /// replaced as a whole by SetAllowedInputMessage.
    /// </summary>
    private uint _allowedInput = (uint)(InputInterpretTypes.BASIC | InputInterpretTypes.HOLD_DOWN | InputInterpretTypes.DRAG_DROP);
    /// <summary>
    /// World offset from the drag start for the current frame; UpdateDragging resets it to zero
    /// after consuming it, so a frame without OnDrag adds nothing.
    /// </summary>
    private Vector3 _currentDrag;
    private float _currentHoldDownTime;
    private Ray _currentRay;
    private Vector3 _currentWorldPos;
    private Vector3 _dragStartWorld;
    private IExtensionManager _extensionManager;
    private GameEntity _holdDownEntity;
    /// <summary>
    /// Set when a hold-down fires so that the click that follows the release is swallowed once.
    /// </summary>
    private bool _holdDownTriggered;
    private IInputManager _inputManager;
    private IInstanceManager _instanceManager;
    private bool _scrolling;
    private bool _wasMultiTouch;
    /// <summary>
    /// True between IInputMode.Start and Cancel or Commit; decides whether drags on handled cells
    /// still scroll and whether entity selection opens context menus.
    /// </summary>
    private bool _scrollingActive;
    /// <summary>
    /// Whitelist of identifiers (template ids, template names, employee keys); an empty set means
    /// no whitelist restriction.
    /// </summary>
    private HashSet<string> _interactableEntities;
    /// <summary>
    /// Blacklist checked before the whitelist; an empty set blocks nothing.
    /// </summary>
    private HashSet<string> _noninteractableEntities;
    /// <summary>
    /// Running camera tween, or null when the camera is idle.
    /// </summary>
    private LTDescr _camMover;
    /// <summary>
    /// -Vector3.one is the sentinel for having no focus target.
    /// </summary>
    private Vector3 _target = -Vector3.one;
    private GameEntity _lastClickedEntity;


    public Camera MainCamera { get { return this.CameraComponent.mainCamera; } }
    /// <summary>
    /// The camera's parent is what scrolling and focusing move, so the camera keeps its local
    /// offset and angle.
    /// </summary>
    private Transform MainCameraParentTransform
    {
        get {return this.MainCamera.transform.parent.transform;}
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag on a cell the input manager handles is reported first as a down on that cell,
        // with the world position written along with it.
        var hovered = this.GetCurrentCell();
        var handlesCell = _inputManager.Handles(hovered);
        if (handlesCell)
        {
            _inputManager.InjectDown(hovered);
            _inputManager.InjectCurrentCell(hovered);
            this.WriteWorldPosToInputManager();
        }

        // Handled cells keep the drag for the input manager unless scrolling is active, in which
        // case the same drag is both injected and scrolls the camera.
        if (handlesCell && !_scrollingActive)
        {
            return;
        }

        _scrolling = true;
        // Stores the starting world point; OnDrag measures the drag from it.
        this.SnapshotPosition();
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.UpdateCurrentWorldPos();

        if (_scrolling)
        {
            var drag = this._currentWorldPos - this._dragStartWorld;
            this._currentDrag   = drag;
            // Manual scrolling cancels any border scroll from an earlier non-scrolling drag.
            this._borderScroll = Vector3.zero;
        }
        else
        {
            var currentCell = this.GetCurrentCell();
            _inputManager.InjectCurrentCell(currentCell);
            this.WriteWorldPosToInputManager();

            // Viewport coordinates run 0 to 1, which GetBorderScroll expects.
            var vp = this.MainCamera.ScreenToViewportPoint(Input.mousePosition);
            if (_inputManager.SchouldScrollAtBorder)
                this._borderScroll = this.GetBorderScroll(vp);
            else
                this._borderScroll = Vector3.zero;
        }

        // Any drag movement cancels a pending hold-down.
        this._holdDownEntity = null;
    }

    public void OnDrop(PointerEventData eventData)
    {
        if ((_allowedInput & (uint)InputInterpretTypes.DRAG_DROP) == 0)
            return;

        // Drops are only passed on when something is being dragged and the target entity passes
        // the interaction filters.
        var entityComponent = eventData.pointerEnter.GetComponentInParent<GameEntityComponent>();
        if (entityComponent != null && DragDropManager.ItemBeingDragged != null && this.MayInteractWithEntity(entityComponent.GameEntity))
        {
            this._bus.Publish(new ObjectDroppedMessage(this, DragDropManager.ItemBeingDragged.DragSource, entityComponent.GameEntity));
            // After the bus message, every IEntityDropHandler module on the target receives the
            // drag source.
            foreach (var entityDropHandler in entityComponent.GameEntity.GetModules<IEntityDropHandler>())
                entityDropHandler.HandleDrop(DragDropManager.ItemBeingDragged.DragSource);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The up goes to the cell where the drag ends, which may differ from the cell where it
        // began.
        if (this._inputManager.Handles(this.GetCurrentCell()))
        {
            this._inputManager.InjectUp(this.GetCurrentCell());
        }

        // Clearing _scrolling lets InertiaScrolling start its glide on the next Update.
        this._scrolling     = false;
        this._borderScroll = Vector3.zero;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if ((_allowedInput & (uint)InputInterpretTypes.BASIC) == 0)
            return;

        // Clicks are ignored while a multi-touch gesture is in progress; the flag clears once at
        // most one touch remains, and that click is dropped too.
        if (this._wasMultiTouch)
        {
            if (Input.touchCount <= 1)
            {
                this._wasMultiTouch = false;
            }

            return;
        }

        // A click that ends a fired hold-down is consumed without acting.
        if (this._holdDownTriggered)
        {
            this._holdDownTriggered = false;
            return;
        }

        // Releasing a scroll drag must not also count as a click.
        if (this._scrolling)
        {
            return;
        }

        if (eventData.pointerEnter == null)
            return;

        var currentCell = this.GetCurrentCell();
        _raycastResults.Clear();

        var clickedGEComp = eventData.pointerEnter.GetComponentInParent<GameEntityComponent>();

        if (clickedGEComp != null)
        {
            // When several objects are under the pointer, the last raycast hit whose entity has an
            // AgentModule replaces the first hit, so agents win over what stands behind them.
            EventSystem.current.RaycastAll(eventData, _raycastResults);

            foreach (var rayCastResult in _raycastResults)
            {
                var curGEComp = rayCastResult.gameObject.GetComponentInParent<GameEntityComponent>();
                if (curGEComp == null)
                    continue;

                if (curGEComp.GameEntity.HasModule(typeof(AgentModule)))
                    clickedGEComp = curGEComp;
            }
        }

        if (clickedGEComp != null)
        {
            // Recorded before the filter check, so even a blocked entity is remembered as last
            // clicked.
            this._lastClickedEntity = clickedGEComp.GameEntity;
            if (!this.MayInteractWithEntity(clickedGEComp.GameEntity))
                return;

            // Employees are always reachable; other entities need at least one occupied cell that
            // the extension manager reports as unlocked.
            var gameEntityInstanceHasAccess = clickedGEComp.GameEntity.HasModule<EmployeeDataProvider>() ||
                                              clickedGEComp.GameEntity.Spatial.OccupiedCells.Any(e => _extensionManager.IsPositionUnlocked(e.X, e.Y));

            // Extension buildings are selectable even when unreachable, so the player can act on
            // them to expand.
            if (clickedGEComp.GameEntity.HasModule<ExtensionBuildingDataProvider>() || gameEntityInstanceHasAccess)
            {
                this._inputManager.InjectEntitySelected(clickedGEComp.GameEntity);
            }

            // Unreachable entities show a floating text at their center cell whether or not they
            // were selected.
            if (!gameEntityInstanceHasAccess)
            {
                var message = new ShowScrollingMessageMessage(this, Loca.Get("cannot_reach_entity_extend_your_park"), Color.white, clickedGEComp.GameEntity.Spatial.CenterCell);
                this._bus.Publish(message);
            }

            // Wobble plays for entities without an AnimationModule, and for animals even when they
            // have one.
            if (!clickedGEComp.GameEntity.HasModule<AnimationModule>() || clickedGEComp.GameEntity.HasModule<AnimalDataProvider>())
            {
                var wobbleModule = clickedGEComp.GameEntity.GetModule<GameEntityWobbleModule>();
                if (wobbleModule != null)
                {
                    wobbleModule.Play(clickedGEComp.gameObject);
                }
            }
        }
        else
        {
            // close window on ground click
            this._bus.Publish(new HideContextMenuMessage(this));
            // A ground click clears the last clicked entity.
            this._lastClickedEntity = null;

            if (eventData.pointerEnter.GetComponent<MoveArrow>() != null)
                this._bus.Publish(new MoveArrowClickedMessage(this, eventData.pointerEnter.GetComponent<MoveArrow>().Direction));

            // In employee assignment mode the click shows a path-goal effect; otherwise a click
            // marker appears and the warehouse is closed.
            if (this._inputManager.GetCurrentInputMode() is EmployeeAssignmentInputMode)
            {
                this._bus.Publish(new EffectMessage(this, new PathGoalSetEffect(eventData.pointerCurrentRaycast.worldPosition, "PathGoalSetEffect")));
            }
            else
            {
                this._bus.Publish(new EffectMessage(this, new PathGoalSetEffect(eventData.pointerCurrentRaycast.worldPosition, "OnClickMarker")));
                this._bus.Publish(new CloseWarehouseMessage(this));
            }

            if (ToolTipManager.Instance != null)
            {
                ToolTipManager.Instance.HideToolTip();
            }

            // A ground click is sent as a full down, current cell, up and clicked sequence on one
            // cell, then the world position is written.
            this._inputManager.InjectDown(currentCell);
            this._inputManager.InjectCurrentCell(currentCell);
            this._inputManager.InjectUp(currentCell);
            this._inputManager.InjectClicked(currentCell);
            this.WriteWorldPosToInputManager();
        }
    }

    /// <summary>
    /// Blacklist first, then a whitelist matched by entity kind; each rejection publishes
    /// AnimateHintMessage, and an entity matching no branch passes. Example: whitelist
    /// {"employees_male"} and a female employee: "employees" and "employees_female" are both absent
    /// and gender is Female, so false.
    /// </summary>
    private bool MayInteractWithEntity(GameEntity entity)
    {
        if (this._noninteractableEntities.Count > 0 &&
            entity.HasModule<ParkObjectDataProvider>() &&
            this._noninteractableEntities.Contains(entity.GetModule<ParkObjectDataProvider>().Template.id))
        {
            this._bus.Publish(new AnimateHintMessage(this));
            return false;
        }

        if (this._interactableEntities.Count > 0)
        {
            if (entity.HasModule<ParkObjectDataProvider>())
            {
                if (!this._interactableEntities.Contains(entity.GetModule<ParkObjectDataProvider>().Template.id))
                {
                    this._bus.Publish(new AnimateHintMessage(this));
                    return false;
                }
            }
            else if (entity.HasModule<EmployeeDataProvider>())
            {
                var employeeGender = entity.GetModule<EmployeeDataProvider>().Data.Gender;
                if (!this._interactableEntities.Contains("employees"))
                {
                    if (!this._interactableEntities.Contains("employees_female") && employeeGender == Gender.Female)
                    {
                        this._bus.Publish(new AnimateHintMessage(this));
                        return false;
                    }

                    if (!this._interactableEntities.Contains("employees_male") && employeeGender == Gender.Male)
                    {
                        this._bus.Publish(new AnimateHintMessage(this));
                        return false;
                    }
                }
            }
            else
            {
                if (entity.HasModule<ITemplateNameProviderModule>())
                {
                    if (!this._interactableEntities.Contains(entity.GetModule<ITemplateNameProviderModule>().TemplateName))
                    {
                        this._bus.Publish(new AnimateHintMessage(this));
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!this._wasMultiTouch)
        {
            // Latches once more than one touch is seen; only OnPointerClick clears it.
            this._wasMultiTouch = Input.touchCount > 1;
        }
        // Touching the view interrupts any running focus tween.
        if (this._camMover != null)
        {
            _CancelCamMover();
        }

        _raycastResults.Clear();

        if (eventData.pointerEnter == null)
            return;

        // Same agent-priority raycast as OnPointerClick, so hold-down and click target the same
        // entity.
        var GEuComp = eventData.pointerEnter.GetComponentInParent<GameEntityComponent>();

        if (GEuComp != null)
        {
            EventSystem.current.RaycastAll(eventData, _raycastResults);

            foreach (var rayCastResult in this._raycastResults)
            {
                var curGEComp = rayCastResult.gameObject.GetComponentInParent<GameEntityComponent>();
                if (curGEComp == null)
                    continue;

                if (curGEComp.GameEntity.HasModule(typeof(AgentModule)))
                    GEuComp = curGEComp;
            }
        }

        if (GEuComp != null)
            this._holdDownEntity = GEuComp.GameEntity;
        else
            this._holdDownEntity = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer cancels a pending hold-down.
        this._holdDownEntity = null;
    }
    public Cell GetCurrentWorldViewCell()
    {
        var centerWorldPos = this.GetCurrentWorldViewPosition();
        // Casts to int, which truncates toward zero, while GetCurrentViewedCell floors; for x =
        // -0.5 this gives 0 here and -1 there.
        return Cell.GetCell((int) centerWorldPos.x, (int) -centerWorldPos.z, 0);
    }

    // Use this for initialization
    void Awake()
    {
        // Services are fetched before the input manager is configured and before subscriptions
        // that use them.
        Instance = this;
        this._instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
        this._inputManager = ServiceLocator.Instance.GetService<IInputManager>();

        _inputManager.DefaultInputMode = this;
        _inputManager.StopInputMode(InputModeStop.Don_t);

        _inputManager.WorldView = this;

        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _bus.Subscribe<FocusMessage>(this.OnFocus);
        _bus.Subscribe<FocusTransformMessage>(this.OnFocusTransform);

        // The sets are created before the handlers that read and write them are subscribed.
        this._interactableEntities = new HashSet<string>();
        this._noninteractableEntities = new HashSet<string>();

        _bus.Subscribe<SetInteractableEntitiesMessage>(this.OnSetInteractableEntities);
        _bus.Subscribe<UnSetInteractableEntitiesMessage>(this.OnUnSetInteractableEntities);
        _bus.Subscribe<ClearInteractableEntitiesMessage>(this.OnClearInteractableEntities);
        _bus.Subscribe<SetAllowedInputMessage>(this.OnSetAllowedInput);
        _bus.Subscribe<DeInitializeApplicationMessage>(this.OnDeinitApp);

        this._extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
    }

    private void OnUnSetInteractableEntities(UnSetInteractableEntitiesMessage msg)
    {
        try
        {
            // Moves the identifier from the whitelist to the blacklist; any exception is logged as
            // a warning.
            if (!this._noninteractableEntities.Contains(msg.Identifier))
            {
                this._noninteractableEntities.Add(msg.Identifier);
            }

            if (this._interactableEntities.Contains(msg.Identifier))
            {
                this._interactableEntities.Remove(msg.Identifier);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    private void OnDeinitApp(DeInitializeApplicationMessage msg)
    {
        this._holdDownEntity = null;
    }

    private void OnSetInteractableEntities(SetInteractableEntitiesMessage msg)
    {
        // HashSet ignores duplicate identifiers.
        this._interactableEntities.Add(msg.Identifier);
    }

    private void OnClearInteractableEntities(ClearInteractableEntitiesMessage msg)
    {
        // Clearing both sets lifts every interaction restriction.
        this._interactableEntities.Clear();
        this._noninteractableEntities.Clear();
    }

    private void OnSetAllowedInput(SetAllowedInputMessage msg)
    {
        // Replaces the whole mask, so bits absent from the message are disabled.
        this._allowedInput = (uint)msg.Allowed;
    }

    private void OnFocusTransform(FocusTransformMessage obj)
    {
        this.FocusWorldPosition(obj.Target);
    }

    private void _FocusPosition(Vector3 pos)
    {
        // A new focus cancels the running tween, and Reset stops the inertia glide so it doesn't
        // fight the tween.
        if (this._camMover != null)
        {
            this._CancelCamMover();
        }

        this._inertiaScrolling.Reset();
        // The offset is clamped against the accessible bounds before the 0.3 s ease-in-out tween
        // starts.
        var worldPosition = this.MainCameraParentTransform.position + this._ClampedOffset(pos);
        this._camMover = LeanTween.move(MainCameraParentTransform.gameObject, worldPosition, .3f).setEase(LeanTweenType.easeInOutCubic);
        _camMover.onComplete = _OnCamMoverComplete;
    }

    public void _CancelCamMover()
    {
        this._target   = -Vector3.one;
        this._camMover.cancel();
        this._camMover = null;
    }

    public void _OnCamMoverComplete()
    {
        this._camMover = null;
        // Clamping can shorten a move, so while the target is set and more than 5 units away
        // another tween covers the remaining offset; otherwise the target is cleared.
        if (!this._target.Equals(-Vector3.one) && Vector3.Distance(MainCameraParentTransform.position, this._target) > 5)
        {
            _FocusPosition(this._target - MainCameraParentTransform.position);
        }
        else
        {
            this._target = -Vector3.one;
        }
    }

    private void FocusWorldPosition(Vector3 position)
    {
        // Offset in the xz plane from the current view center to the requested position; the
        // target is the parent's position shifted by it.
        var currPos  = this.GetCurrentWorldViewPosition();
        var offset    = new Vector3(position.x - currPos.x, 0, position.z - currPos.z);
        this._target = this.MainCameraParentTransform.position + offset;
        _FocusPosition(new Vector3(position.x - currPos.x, 0, position.z - currPos.z));
    }

    private void OnFocus(FocusMessage msg)
    {
        var oldCell   = this.GetCurrentViewedCell();
        // Grid Y maps to world -z, hence oldY - newY. Example: viewing cell (10,4) and focusing
        // (12,7) gives offset (2, 0, -3).
        var offset    = new Vector3(msg.Cell.X - oldCell.X, 0, oldCell.Y - msg.Cell.Y); //Focus horizontal!
        this._target = this.MainCameraParentTransform.position + offset;

        // Without a tween the parent jumps by the raw, unclamped offset.
        if (msg.Tween)
            _FocusPosition(offset);
        else
            MainCameraParentTransform.position += offset;
    }

    private void WriteWorldPosToInputManager()
    {
        _inputManager.HandledTouchX = _currentWorldPos.x;
        // World z is negated so the input manager gets grid Y, matching the cell convention.
        _inputManager.HandledTouchY = -_currentWorldPos.z;
    }

    private void OnDoubleClick()
    {
        // With BASIC allowed the world position is written even when no double click is injected.
        if ((_allowedInput & (uint)InputInterpretTypes.BASIC) != 0)
        {
            var currentCell = this.GetCurrentCell();

            if (this._inputManager.Handles(currentCell))
                this._inputManager.InjectDoubleClick(currentCell);

            this.WriteWorldPosToInputManager();
        }
    }

    private Vector3 GetBorderScroll(Vector3 viewportPoint)
    {
        var center      = new Vector3(viewportPoint.x - .5f, viewportPoint.y - .5f, 0);
        // Example: viewport (0.95, 0.5) gives center.x = 0.45, 0.45*200 - 50 = 40, distX = -40 and
        // distY = 0, so (-40, 0, 0); UpdateDragging negates it and the camera moves +40 in x per
        // second.
        var distX = -Math.Sign(center.x) * Math.Max(0, CBorderScroll + Math.Abs(center.x) * MBorderScroll);
        var distY =  Math.Sign(center.y) * Math.Max(0, CBorderScroll + Math.Abs(center.y) * MBorderScroll); 

        var worldDeltaX = distX;
        var worldDeltaY = -distY;

        return new Vector3(worldDeltaX, 0, worldDeltaY);
    }

    public void ForceCurrentCellUpdate()
    {
        // Samples the pointer again and pushes its cell only when the input manager handles it.
        var cell = this.GetCurrentCell();
        if (this._inputManager.Handles(cell))
            this._inputManager.InjectCurrentCell(cell);
    }

    private void SnapshotPosition()
    {
        this.UpdateCurrentWorldPos();
        this._dragStartWorld = this._currentWorldPos;
    }

    private Cell GetCurrentViewedCell()
    {
        var pos = this.GetCurrentWorldViewPosition();
        var result = Cell.GetCell(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(-pos.z), 0);

        return result;
    }

    private Cell GetCurrentCell()
    {
        // Refreshing _currentWorldPos here is what WriteWorldPosToInputManager relies on after
        // GetCurrentCell.
        this.UpdateCurrentWorldPos();

        var result = Cell.GetCell(Mathf.FloorToInt(this._currentWorldPos.x), Mathf.FloorToInt(-this._currentWorldPos.z), 0);

        return result;
    }

    // ReSharper disable UnusedMember.Local
    private void UpdateCurrentWorldPos()
    {
        // Intersects the pointer ray with the y = 0 plane: t = -origin.y / direction.y. Example:
        // origin y 20 and direction y -0.5 give t = 40.
        this._currentRay      = this.MainCamera.ScreenPointToRay(Input.mousePosition);
        var scaleFactor       = -this._currentRay.origin.y / this._currentRay.direction.y;
        this._currentWorldPos = this._currentRay.GetPoint(scaleFactor);
    }

    private Vector3 GetCurrentWorldViewPosition()
    {
        // Projects the viewport center onto the ground the same way.
        var ray = this.MainCamera.ViewportPointToRay(new Vector3(.5f, .5f, 0));

        var scaleFactor = -ray.origin.y / ray.direction.y;
        return ray.GetPoint(scaleFactor);
    }

    public void Update()
    {
        // The hold-down timer runs before camera movement each frame.
        this.UpdateHoldDownEntity();
        this.UpdateDragging();
    }

    private Vector3 _ClampedOffset(Vector3 offset)
    {
        // Works in grid coordinates (x, -z): the edges of the view after the offset, padded by
        // zoom * Margin, are compared with the accessible bounds; null bounds leave the offset
        // unchanged.
        var pos    = GetCurrentWorldViewPosition();
        var bounds = _extensionManager.GetAccessibleBounds(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(-pos.z));
        if (bounds != null)
        {
            var zoom = this.CameraComponent.ZoomNomalized;
            var left   = pos.x + offset.x - zoom*this.Margin.Left;
            var right  = pos.x + offset.x +   zoom*this.Margin.Right;
            var top    = -pos.z - offset.z - zoom*this.Margin.Top;
            var bottom = -pos.z - offset.z + zoom*this.Margin.Bottom;
            var x      = Vector3.zero;

            // Example: bounds.X 0, pos.x 5, offset.x -10, zoom 1, Margin.Left 2 give left -7, x.x
            // -7 and a returned offset.x of -3, which puts the left edge on 0; a right-edge
            // overshoot overrides the left correction.
            if (left < bounds.X)
                x.x = (-(bounds.X - left));

            if (right > bounds.X2)
                x.x = (right - bounds.X2);

            if (bottom > bounds.Y2)
                x.z = -(bottom - bounds.Y2);

            if (top < bounds.Y)
                x.z = (-(top - bounds.Y));

            if (!x.Equals(Vector3.zero))
            {
                return offset - x;
            }
        }
        return offset;
    }

    private Vector3 MainCameraParentTransformLocalPosition
    {
        get { return this.MainCameraParentTransform.localPosition; }
        set { this.MainCameraParentTransform.localPosition = value; } 
    }

    private void UpdateDragging()
    {
        // Feeds the frame's drag to the inertia state; the returned drag is negated because
        // dragging the ground one way moves the camera the other way.
        this._inertiaScrolling.Update(this._scrolling, this._currentDrag, Time.deltaTime);
        var borderScroll = this._borderScroll * Time.deltaTime;
        var drag = this._inertiaScrolling.GetDrag() + borderScroll;
        if (drag.sqrMagnitude > float.Epsilon)
            MainCameraParentTransformLocalPosition += this._ClampedOffset(-1f * drag);
        this._currentDrag = Vector3.zero;
    }

    private void UpdateHoldDownEntity()
    {
        if (this._holdDownEntity != null)
        {
            // The timer keeps counting while HOLD_DOWN is disallowed, so the hold fires as soon as
            // it is allowed again.
            this._currentHoldDownTime += Time.deltaTime;
            if (this._currentHoldDownTime >= HoldDownTriggerTime)
            {
                if ((this._allowedInput & (uint)InputInterpretTypes.HOLD_DOWN) != 0)
                {
                    if (this.MayInteractWithEntity(this._holdDownEntity))
                        this._inputManager.InjectEntityHeldDown(this._holdDownEntity);
                    // Cleared and marked triggered even when the filter blocks the entity, so the
                    // following click is still swallowed.
                    this._holdDownEntity    = null;
                    this._holdDownTriggered = true;
                }
            }
        }
        else
        {
            this._currentHoldDownTime = 0;
        }
    }

    void IInputMode.Cancel()
    {
        // Ending the mode stops drags on handled cells from scrolling.
        _scrollingActive = false;
    }

    void IInputMode.Commit()
    {
        _scrollingActive = false;
    }

    void IInputMode.SetCurrentCell(Cell cell)
    {
    }

    void IInputMode.SetDown(bool down, Cell cell)
    {
    }

    void IInputMode.OnClicked(Cell cell)
    {
        // close window on ground click
        this._bus.Publish(new HideContextMenuMessage(this));
    }

    void IInputMode.OnEntitySelected(GameEntity entity)
    {
        // Selection reactions only run while scrolling is active.
        if (!_scrollingActive)
        {
            return;
        }

        // Modules are asked in order, with whether the current instance is the own one, until one
        // returns true; its context menu is shown unless it opts out.
        var entityClickedModule = entity.GetModules<IEntityClickedModule>().ToList().FirstOrDefault(e => e.EntityClicked(this._instanceManager.Current == this._instanceManager.Own));

        if (entityClickedModule != null && !entityClickedModule.AvoidContextMenuWhenHandled)
        {
            this._bus.Publish(new ShowContextMenuMessage(this, entityClickedModule.ContextMenu, entity));
        }

        // The selection message goes out whether or not a module handled the click.
        this._bus.Publish(new GameEntitySelectedMessage(this, entity));
    }

    bool IInputMode.IsHotZone(Cell cell)
    {
        return true;
    }

    void IInputMode.OnEntityHeldDown(GameEntity entity)
    {
        // Hold-down reactions only run in the player's own instance.
        if (!this._instanceManager.Current.IsOwn)
        {
            return;
        }

        if (!entity.GetModules<IEntityHoldDownModule>().Any())
        {
            return; // the entity has no context Menu
        }

        // Modules are asked in order until one returns true; the returned module is not used
        // further.
        var entityHoldDownModule = entity.GetModules<IEntityHoldDownModule>().FirstOrDefault(e => e.EntityHeldDown());
    }

    /// <summary>
    /// Always false for this mode.
    /// </summary>
    public bool ShouldScrollAtBorder { get { return false; } }

    void IInputMode.Start()
    {
        _scrollingActive = true;
    }

    /// <summary>
    /// Stores per-second drag velocities from the last dtMax seconds; on release it averages them
    /// into a glide velocity that shrinks by a factor of (1 - dt * rate) each frame. Example: rate
    /// 3 and dt 0.016 give about 0.952 per frame.
    /// </summary>
    private class InertiaScrolling
    {
        private readonly float _dragNormPerSecond;
        /// <summary>
        /// Parallel to _ts; both queues are enqueued and dequeued together and stay the same
        /// length.
        /// </summary>
        private readonly Queue<Vector3> _dragsTimeNormalized;
        private readonly float _dtMax;
        private readonly float _minSqrMagnitude;
        private readonly Queue<double> _ts;
        private bool _dragging;
        private Vector3 _dragNow;

        private float _dt;
        private Vector3 _floatNowTimeNormalized;
        private double _tAbsulute;

        public InertiaScrolling(float dragNormPerSecond, float dtMax, float minMagnitude)
        {
            this._ts = new Queue<double>();
            this._dragsTimeNormalized = new Queue<Vector3>();

            this._dragNormPerSecond = dragNormPerSecond;
            this._dtMax             = dtMax;
            this._minSqrMagnitude   = minMagnitude * minMagnitude;
        }

        public void Update(bool dragging, Vector3 drag, float dTime)
        {
            this._dt = dTime;
            this._tAbsulute += dTime;
            // Order matters: samples are added and old ones pruned before a release edge turns
            // them into the glide.
            if (dragging)
            {
                Enqueue(drag, dTime);
            }

            this.ClearOldDrags();

            // On the release frame _dragging still holds the previous value, so the glide starts
            // without decaying that frame.
            if (this._dragging && !dragging)
            {
                this.InitializeFloatingData();
            }

            if (!this._dragging)
            {
                this.ApplyDrag(dTime);
            }

            this._dragging = dragging;
            this._dragNow  = drag;
        }

        private void ApplyDrag(float dTime)
        {
            this._floatNowTimeNormalized *= 1f - dTime * this._dragNormPerSecond;
        }

        private void InitializeFloatingData()
        {
            this._floatNowTimeNormalized = Vector3.zero;
            // Averages every remaining velocity and empties both queues; with no samples the loop
            // doesn't run and the glide stays zero.
            var n = this._ts.Count;
            while (this._ts.Count > 0)
            {
                var d1 = this._dragsTimeNormalized.Dequeue();
                var d2 = this._ts.Dequeue();
                this._floatNowTimeNormalized += d1 / n;
            }
        }

        private void Enqueue(Vector3 drag, float dTime)
        {
            this._ts.Enqueue(this._tAbsulute);
            // Stored as velocity (drag divided by frame time), so frames of different length are
            // weighted alike.
            this._dragsTimeNormalized.Enqueue(drag / dTime);
        }

        public Vector3 GetDrag()
        {
            // While dragging, the raw frame drag is used directly.
            if (this._dragging)
            {
                return this._dragNow;
            }

            // The glide velocity times the last frame time, dropped to zero below the minimum
            // magnitude.
            var floating = this._floatNowTimeNormalized * this._dt;
            return floating.sqrMagnitude >= this._minSqrMagnitude ? floating : Vector3.zero;
        }

        private void ClearOldDrags()
        {
            // Timestamps are enqueued in increasing order, so pruning from the front is enough.
            while (this._ts.Count > 0 && this._ts.Peek() < this._tAbsulute - this._dtMax)
            {
                this._ts.Dequeue();
                this._dragsTimeNormalized.Dequeue();
            }
        }

        public void Reset()
        {
            // Stops the glide but leaves any queued samples.
            this._floatNowTimeNormalized = Vector3.zero;
        }
    }
}
