  /*
   * Runs a paged scroll view in which every child RectTransform is a page, and scrolling shifts
   * each child's anchoredPosition rather than moving a content container. The current page,
   * exposed as Content, is either a page pinned in _cachedContent or the active child nearest the
   * viewport centre. Input arrives through a ReliableSwipeControl coroutine that calls OnSwipe,
   * PositionCheck and the three drag callbacks. Drags move the pages directly, and releasing a
   * drag turns the accumulated delta into velocity. LateUpdate then applies page jumps, elastic
   * pull-back, inertia, scrollbar values and scrollbar fading. OnEnable must run before Start,
   * because Start reads m_ViewRect to size the page spacing.
   */
  using System;
  using System.Collections.Generic;
  using GalsaNia.Core.Utils;
  using GalsaNia.Quatatia.Helper;
  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.EventSystems;
  using UnityEngine.UI;
  using Logger = GalsaNia.Core.Utils.Logger;
  using LogLevel = GalsaNia.Core.Utils.LogLevel;

  namespace GalsaNia.Scripts.UI {
    [RequireComponent (typeof (RectTransform))]
    public class WrappedScrollView : UIBehaviour, IScrollHandler, ICanvasElement {
      /// <summary>
      /// Three independent lock sources; Locked is true while any one of them is set.
      /// </summary>
      private bool                             _locked;
      private bool                             _blocked;
      private bool                             _inputDisable;
      public  int                              NextPageThreshold = 20;
      /// <summary>
      /// The setter compares the combined state before and after the change and only restarts or
      /// stops swipe input when that state flips. Clearing _locked while Blocked is still true
      /// leaves Locked true, so nothing happens.
      /// </summary>
      public bool Locked {
        get {
          return _locked || Blocked || InputDisable;
        }
        set {
          bool previousState = Locked;
          _locked = value;
          if (previousState != Locked) {
            RefreshSwipeLock ();
          }
        }
      }

      /// <summary>
      /// Uses the same before/after comparison of the combined Locked state as the Locked setter.
      /// </summary>
      public bool Blocked {
        get {
          return _blocked;
        }
        set {
          bool previousState = Locked;
          _blocked = value;
          if (previousState != Locked) {
            RefreshSwipeLock();
          }
        }
      }

      public bool InputDisable {
        get {
          return _inputDisable;
        }
        set {
          bool previousState = Locked;
          _inputDisable = value;
          if (previousState != Locked) {
            RefreshSwipeLock();
          }
        }
      }

      /// <summary>
      /// Not a container: this is the current page chosen by GetCurrentContent, and it is null when
      /// no child is active.
      /// </summary>
      protected RectTransform Content {
        get {
          return GetCurrentContent ();
        }
      }

      /// <summary>
      /// Both axes default to true; OnEnable overwrites them from SwipeListConfig when one is
      /// present, leaving exactly one axis enabled.
      /// </summary>
      protected   bool               m_Horizontal = true;
      protected   bool               m_Vertical = true;
      [SerializeField]
      private     MovementType       m_MovementType = MovementType.Elastic;
      /// <summary>
      /// Multiplies the total drag delta into the release velocity in OnEndSwipeDrag.
      /// </summary>
      [SerializeField]
      private     float              m_UnrestrictedSwipeSpeed = 15.0f;
      [SerializeField]
      private     float              m_Elasticity = 0.1f;
      [SerializeField]
      private     bool               m_Inertia = true;
      /// <summary>
      /// Velocity is multiplied by this rate raised to the frame time, so 0.2 leaves 20% of the
      /// speed after one second.
      /// </summary>
      [SerializeField]
      private     float              m_DecelerationRate = 0.2f;
      [SerializeField]
      private     float              m_ScrollSensitivity = 1f;

      [SerializeField]
      private     Scrollbar          m_HorizontalScrollbar;
      [SerializeField]
      private     Scrollbar          m_VerticalScrollbar;

      [SerializeField]
      private     ScrollRectEvent    m_OnValueChanged = new ScrollRectEvent();

      /// <summary>
      /// Assigned in OnEnable from this object's own transform and used as the viewport for bounds,
      /// hit tests and positions.
      /// </summary>
      private     RectTransform      m_ViewRect;
      private     Bounds             m_ContentBounds;
      private     Bounds             m_ViewBounds;

      private     Vector2            m_Velocity;
      private     bool               m_Dragging;

      private     Vector2            m_PointerStartLocalCursor = Vector2.zero;
      /// <summary>
      /// A page pinned by a swipe, a jump or a reset. While it is active it overrides the
      /// closest-child lookup. ResetCachedContents and the clamped inertia path clear it.
      /// </summary>
      private     RectTransform      _cachedContent;

      /// <summary>
      /// Snapshots from the last scrollbar update, compared each frame to decide whether the
      /// scrollbars need refreshing.
      /// </summary>
      private     Vector2            m_PrevPosition = Vector2.zero;
      private     Bounds             m_PrevContentBounds = new Bounds();
      private     Bounds             m_PrevViewBounds = new Bounds();

      public bool                    FadeScrollbar;
      private     Image              _scrollbarBackgroundImage;
      private     Image              _scrollbarImage;
      private     Vector2            _draggedDeltaSinceDragStart = Vector2.zero;
      protected   float              _dragDeltaTime;
      [SerializeField]
      private     float              m_ScrollbarFadeSpeed = 2f;
      /// <summary>
      /// Fade requests read by UpdateScrollbarFade; the code setting one always clears the other.
      /// </summary>
      private     bool               _fadeScrollbarIn;
      private     bool               _fadeScrollbarOut;

      /// <summary>
      /// Consumed by the next LateUpdate, which moves the pages so m_DestPage lands at the origin.
      /// </summary>
      protected   bool               m_JumpToPage;
      protected   RectTransform      m_DestPage;
      protected   RectTransform      m_CurrentPage;
      /// <summary>
      /// Compared with Content in LateUpdate so that inertia heading past the first or last page is
      /// elastically damped.
      /// </summary>
      protected   RectTransform      m_FirstPage;
      protected   RectTransform      m_LastPage;

      protected   SwipeListConfig    config;

      private ReliableSwipeControl   SwipeControl = new ReliableSwipeControl();
      /// <summary>
      /// Page spacing for ResetChildPositions. Start replaces this default with the view size along
      /// the scroll axis.
      /// </summary>
      private int                    itemSize = 100;
      private     Coroutine          _reliableSwiping;
      private     bool               _swipeTriggered;
      private     Camera             _m_viewCam;
      /// <summary>
      /// Looks the camera up lazily by the GameObject name "UICamera". If none is found the field
      /// stays null, so every access searches again and logs again. RectTransformUtility treats a
      /// null camera as screen-space overlay.
      /// </summary>
      private     Camera             m_viewCam {
        get {
          if (_m_viewCam == null) {
            GameObject UICamera = GameObject.Find("UICamera");
            _m_viewCam = UICamera != null ? UICamera.GetComponent<Camera>() : null;
            if (_m_viewCam == null) {
              Logger.Log("No 'UICamera' found in Scene...hence this WrappedScrollView has no own swipecheck", LogLevel.Error);
            }
          }
          return _m_viewCam;
        }
      }

      public enum                    MovementType {
        Unrestricted,
        Elastic,
        Clamped
      }

      protected enum        ScrollDirection {
        PREV = -1,
        NEXT = 1
      }

      [Serializable]
      public class          ScrollRectEvent : UnityEvent<Vector2> {
      }

      /// <summary>
      /// ActiveChildrenList holds only children active on their own and drives closest-page lookup,
      /// scrollbars and normalized positions. AllChildrenList also includes inactive children and
      /// is what gets moved and indexed for swipe navigation.
      /// </summary>
      protected List<RectTransform>  ActiveChildrenList = new List<RectTransform> ();
      protected List<RectTransform>  AllChildrenList = new List<RectTransform> ();

      public bool horizontal {
        get {
          return m_Horizontal;
        }
        set {
          m_Horizontal = value;
        }
      }

      public bool vertical {
        get {
          return m_Vertical;
        }
        set {
          m_Vertical = value;
        }
      }

      public MovementType movementType {
        get {
          return m_MovementType;
        }
        set {
          m_MovementType = value;
        }
      }

      public float UnrestrictedSwipeSpeed {
        get {
          return m_UnrestrictedSwipeSpeed;
        }
        set {
          m_UnrestrictedSwipeSpeed = value;
        }
      }

      public float elasticity {
        get {
          return m_Elasticity;
        }
        set {
          m_Elasticity = value;
        }
      }

      public bool inertia {
        get {
          return m_Inertia;
        }
        set {
          m_Inertia = value;
        }
      }

      public float decelerationRate {
        get {
          return m_DecelerationRate;
        }
        set {
          m_DecelerationRate = value;
        }
      }

      public float scrollSensitivity {
        get {
          return m_ScrollSensitivity;
        }
        set {
          m_ScrollSensitivity = value;
        }
      }

      /// <summary>
      /// Registers SetHorizontalNormalizedPosition so that moving the bar repositions the pages.
      /// </summary>
      public Scrollbar horizontalScrollbar {
        get {
          return m_HorizontalScrollbar;
        }
        set {
          m_HorizontalScrollbar = value;
          if (m_HorizontalScrollbar) {
            m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
          }
        }
      }

      /// <summary>
      /// Removes the listener from the previous bar before registering it on the new one.
      /// </summary>
      public Scrollbar verticalScrollbar {
        get {
          return m_VerticalScrollbar;
        }
        set {
          if (m_VerticalScrollbar) {
            m_VerticalScrollbar.onValueChanged.RemoveListener (SetVerticalNormalizedPosition);
          }
          m_VerticalScrollbar = value;
          if (m_VerticalScrollbar) {
            m_VerticalScrollbar.onValueChanged.AddListener (SetVerticalNormalizedPosition);
          }
        }
      }

      public ScrollRectEvent onValueChanged {
        get {
          return m_OnValueChanged;
        }
        set {
          m_OnValueChanged = value;
        }
      }

      public Vector2 velocity {
        get {
          return m_Velocity;
        }
        set {
          m_Velocity = value;
        }
      }

      public float ScrollbarFadeSpeed {
        get {
          return m_ScrollbarFadeSpeed;
        }
        set {
          m_ScrollbarFadeSpeed = value;
        }
      }

      /// <summary>
      /// Set only by OnSwipe and cleared at the end of LateUpdate.
      /// </summary>
      public bool SwipeTriggered {
        get {
          return _swipeTriggered;
        }
      }

      public void                    LayoutComplete () {}
      public void                    GraphicUpdateComplete () {}

      /// <summary>
      /// Takes the scroll axis from SwipeListConfig and starts swipe input unless locked. It clears
      /// the pinned page so Content resolves by proximity, and registers for a layout rebuild so
      /// that Rebuild(PostLayout) initialises bounds and scrollbars.
      /// </summary>
      protected override void        OnEnable () {
        base.OnEnable ();
        config = gameObject.GetComponent<SwipeListConfig> ();
        if (config != null) {
          horizontal = config.IsHorizontalScrollView;
          vertical = !config.IsHorizontalScrollView;
        }
        if(!Locked)
          EnableOwnSwipe();

        ResetCachedContents();
        m_ViewRect = transform as RectTransform;
        // Forces canvas layout so rect sizes are current before the rebuild registration.
        Canvas.ForceUpdateCanvases ();
        CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild (this);
      }

      /// <summary>
      /// Stops the swipe coroutine first, then detaches both scrollbar listeners.
      /// </summary>
      protected override void        OnDisable () {
        DisableOwnSwipe();
        base.OnDisable ();
        if (m_HorizontalScrollbar) {
          m_HorizontalScrollbar.onValueChanged.RemoveListener (SetHorizontalNormalizedPosition);
        }
        if (m_VerticalScrollbar) {
          m_VerticalScrollbar.onValueChanged.RemoveListener (SetVerticalNormalizedPosition);
        }
      }

      /// <summary>
      /// Relies on m_ViewRect set in OnEnable. sizeDelta equals the rect size only when the anchors
      /// coincide; a 1080-wide horizontal view gives an itemSize of 1080.
      /// </summary>
      protected override void        Start () {
        base.Start ();
        itemSize = (int)(horizontal ? m_ViewRect.sizeDelta.x : m_ViewRect.sizeDelta.y);
        UpdateChildrenLists();
      }

      /// <summary>
      /// Caches the bar images used for fading and, when fading is off and there is more than one
      /// page, shows the bar at full alpha. Both bars share the same image fields, so with two bars
      /// the vertical bar's images end up cached.
      /// </summary>
      protected void                 InitializeScrollbars () {
        if (m_HorizontalScrollbar) {
          _scrollbarBackgroundImage = m_HorizontalScrollbar.GetComponent <Image> ();
          _scrollbarImage = m_HorizontalScrollbar.image;
          if (!FadeScrollbar && ActiveChildrenList.Count > 1) {
            m_HorizontalScrollbar.gameObject.SetActive (true);
            _scrollbarBackgroundImage.color = new Color (
              _scrollbarBackgroundImage.color.r,
              _scrollbarBackgroundImage.color.g,
              _scrollbarBackgroundImage.color.b, 1);
            _scrollbarImage.color = new Color (
              _scrollbarImage.color.r,
              _scrollbarImage.color.g,
              _scrollbarImage.color.b, 1);
          }
        }

        if (m_VerticalScrollbar) {
          m_VerticalScrollbar.onValueChanged.AddListener (SetVerticalNormalizedPosition);
          _scrollbarBackgroundImage = m_VerticalScrollbar.GetComponent <Image> ();
          _scrollbarImage = m_VerticalScrollbar.image;
          if (!FadeScrollbar && ActiveChildrenList.Count > 1) {
            m_VerticalScrollbar.gameObject.SetActive (true);
            _scrollbarBackgroundImage.color = new Color (
              _scrollbarBackgroundImage.color.r,
              _scrollbarBackgroundImage.color.g,
              _scrollbarBackgroundImage.color.b, 1);
            _scrollbarImage.color = new Color (
              _scrollbarImage.color.r,
              _scrollbarImage.color.g,
              _scrollbarImage.color.b, 1);
          }
        }
      }

      /// <summary>
      /// Runs each frame in this order: a pending page jump, elastic or inertial motion, velocity
      /// sampling while dragging, bounds and scrollbar refresh, fade requests, and then clearing
      /// the swipe flag.
      /// </summary>
      protected virtual void         LateUpdate () {
        if (Content == null) {
          return;
        }
        // Unscaled time keeps scrolling alive when Time.timeScale is zero.
        float deltaTime = Time.unscaledDeltaTime;

        // Uses the bounds from the previous UpdateBounds call; the bounds are refreshed further
        // down.
        Vector2 offset = CalculateOffset (Vector2.zero);
        // Skipped when the destination already sits at the origin to two decimals; in that case
        // the frame continues normally.
        if (m_JumpToPage) {
          // Example: Content at x 0 and the destination at x 2160 give a delta of -2160, which
          // brings the destination to 0. Both components carry the delta, and MoveChildren zeroes
          // the disabled axis.
          if (Math.Round(m_DestPage.anchoredPosition.x,2) != 0 || Math.Round(m_DestPage.anchoredPosition.y,2) != 0) {
            float delta;
            if (m_Horizontal) {
              delta = Content.anchoredPosition.x - m_DestPage.anchoredPosition.x;
            } else {
              delta = Content.anchoredPosition.y - m_DestPage.anchoredPosition.y;
            }
            // In clamped mode a zero delta falls back to the gap between the view rect and Content
            // on x.
            if (delta == 0.0f && movementType == MovementType.Clamped) {
              delta = m_ViewRect.anchoredPosition.x - Content.anchoredPosition.x;
            }
            if (Math.Round(delta,2) != 0) {
              MoveChildren (new Vector2(delta, delta));
            }
            // Pins the destination as Content and returns, so this frame does no inertia or
            // scrollbar work.
            _cachedContent = m_DestPage;
            m_JumpToPage = false;
            return;
          }
        }

        // Rounds to two decimals so tiny residual offsets and velocities count as zero, which lets
        // the idle branch and the scrollbar fade-out trigger.
        if (Math.Round(offset.x,2) == 0 && Math.Round(offset.y,2) == 0) {
          offset = Vector2.zero;
        }
        if (Math.Round(m_Velocity.x,2) == 0 && Math.Round(m_Velocity.y,2) == 0) {
          m_Velocity = Vector2.zero;
        }
        // Motion runs only when not dragging and when no swipe was recognised this frame.
        if (!m_Dragging) {
          if (offset != Vector2.zero || m_Velocity != Vector2.zero) {
            if (!_swipeTriggered) {
              Vector2 position = Content.anchoredPosition;
              for (int axis = 0; axis < 2; axis++) {
                // Elastic pull-back uses SmoothDamp with elasticity as the smoothing time. The
                // damped speed written into m_Velocity is what moves the pages below.
                if (m_MovementType == MovementType.Elastic && offset[axis] != 0.0f) {
                  float speed = m_Velocity [axis];
                  position[axis] = Mathf.SmoothDamp (Content.anchoredPosition[axis], Content.anchoredPosition[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
                  m_Velocity[axis] = speed;
                } else if (m_Inertia) {
                  if (movementType == MovementType.Clamped) {
                    _cachedContent = null;
                    position = Content.anchoredPosition;
                  }
                  // Exponential decay. At 60 fps with a rate of 0.2, each frame keeps about 97.4%
                  // of the speed.
                  m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                  // Stops inertia once the speed falls under 1 unit per second.
                  if (Mathf.Abs(m_Velocity[axis]) < 1f) {
                    m_Velocity[axis] = 0f;
                  }
                  position[axis] += m_Velocity[axis] * deltaTime;
                  // At the first page moving in the PREV direction, or at the last page moving in
                  // the NEXT direction, elastic damping toward the offset replaces pure inertia.
                  if ((Content == m_FirstPage && (m_Velocity[0] > 0 || m_Velocity[1] < 0)) || (Content == m_LastPage && (m_Velocity[0] < 0 || m_Velocity[1] > 0))) {
                    float speed = m_Velocity [axis];
                    position[axis] = Mathf.SmoothDamp (Content.anchoredPosition[axis], Content.anchoredPosition[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
                    m_Velocity[axis] = speed;
                  }
                } else {
                  m_Velocity[axis] = 0f;
                }
              }
              // Moves every page by one frame's worth of velocity.
              if (m_Velocity != Vector2.zero) {
                MoveChildren (m_Velocity * deltaTime);
              }
            }
          }
        }

        // While dragging, blends the velocity toward the measured speed of Content since the last
        // snapshot. At 60 fps the blend factor is about 0.17 per frame.
        if (m_Dragging && m_Inertia) {
          Vector3 deltaCurrentPosition = (Content.anchoredPosition - m_PrevPosition) / deltaTime;
          m_Velocity = Vector3.Lerp(m_Velocity, deltaCurrentPosition, deltaTime * 10.0f);
        }

        UpdateBounds ();

        if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || Content.anchoredPosition != m_PrevPosition) {
          UpdateScrollbars ();
          UpdatePrevData ();
        }

        // When fully idle, any visible bar is asked to fade out.
        if (m_Velocity == Vector2.zero && !m_Dragging) {
          if (m_HorizontalScrollbar && m_HorizontalScrollbar.gameObject.activeSelf) {
            _fadeScrollbarOut = true;
            _fadeScrollbarIn = false;
          }
          if (m_VerticalScrollbar && m_VerticalScrollbar.gameObject.activeSelf) {
            _fadeScrollbarOut = true;
            _fadeScrollbarIn = false;
          }
        }
        UpdateScrollbarFade ();

        // Limits a recognised swipe to suppressing at most one LateUpdate's motion step.
        _swipeTriggered = false;
      }

      /// <summary>
      /// Needs the images cached by InitializeScrollbars. Alpha moves by the frame time times the
      /// speed, so a speed of 2 takes half a second for a full fade. Finishing a fade-out
      /// deactivates both bars.
      /// </summary>
      private void                   UpdateScrollbarFade () {
        if ((!m_HorizontalScrollbar && !m_VerticalScrollbar) || !FadeScrollbar) {
          return;
        }
        Color c = _scrollbarImage.color;
        Color bgc = _scrollbarBackgroundImage.color;
        if (_fadeScrollbarIn) {
          c.a += Time.deltaTime * ScrollbarFadeSpeed;
          bgc.a += Time.deltaTime * ScrollbarFadeSpeed;
          if (c.a >= 1) {
            _fadeScrollbarIn = false;
          }
          _scrollbarImage.color = c;
          _scrollbarBackgroundImage.color = bgc;
        } else if (_fadeScrollbarOut) {
          c.a -= Time.deltaTime * ScrollbarFadeSpeed;
          bgc.a -= Time.deltaTime * ScrollbarFadeSpeed;
          if (c.a <= 0) {
            _fadeScrollbarOut = false;
            if (m_HorizontalScrollbar) {
              m_HorizontalScrollbar.gameObject.SetActive (false);
            }
            if (m_VerticalScrollbar) {
              m_VerticalScrollbar.gameObject.SetActive (false);
            }
          }
          _scrollbarImage.color = c;
          _scrollbarBackgroundImage.color = bgc;
        }
      }

      /// <summary>
      /// Sets the swipe axis and starts the input coroutine only when enabled and none is running,
      /// so repeated calls never start a second one.
      /// </summary>
      public void                    EnableOwnSwipe () {
        if (SwipeControl == null)
          return;

        SwipeControl.SwipeType = horizontal ? SwipeDirection.Horizontal : SwipeDirection.Vertical;
        if (isActiveAndEnabled && _reliableSwiping == null)
          _reliableSwiping = StartCoroutine(SwipeControl.SwipeInput(
              OnSwipe,
              PositionCheck,
              OnBeginSwipeDrag,
              OnSwipeDrag,
              OnEndSwipeDrag,
              this));
      }

      /// <summary>
      /// Clearing the handle allows EnableOwnSwipe to start input again later.
      /// </summary>
      public void                    DisableOwnSwipe () {
        if (_reliableSwiping != null) {
          StopCoroutine(_reliableSwiping);
          _reliableSwiping = null;
        }
      }

      /// <summary>
      /// Callback used by the swipe coroutine to test whether a screen point lies inside the
      /// viewport, seen through the UI camera.
      /// </summary>
      public bool                    PositionCheck (Vector2 input){
        bool _IsScrollView = RectTransformUtility.RectangleContainsScreenPoint(m_ViewRect, input, m_viewCam);
        return _IsScrollView;
      }

      /// <summary>
      /// Does nothing while locked, disabled or without a page.
      /// </summary>
      public void                    OnScroll (PointerEventData data) {
        if (!IsActive())
          return;

        Vector2 delta = data.delta;
        // Down is positive for scroll events, while in UI system up is positive.
        delta.y *= -1;
        if(vertical && !horizontal) {
          if(Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {
            delta.y = delta.x;
          }
          delta.x = 0;
        }
        if(horizontal && !vertical) {
          if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) {
            delta.x = delta.y;
          }
          delta.y = 0;
        }
        UpdateBounds();
      }

      /// <summary>
      /// Starts from the page nearest the centre, not from the pinned one, and pins its neighbour
      /// in AllChildrenList. That changes Content, so the next frame's elastic offset pulls toward
      /// the new page. If the neighbour is inactive, GetCurrentContent ignores the pin. At either
      /// end, or when no page is found (IndexOf returns -1), it sends SetCanvasGroups(true) upward
      /// instead.
      /// </summary>
      private void                   OnSwipe (SwipeTrigger trigger) {
        if (trigger == SwipeTrigger.None)
          return;

        RectTransform c = GetClosestChild();
        int closestChild = 0;
        // && binds tighter than ||, so this reads as (horizontal and Right) or (vertical and
        // Down), which moves to the next index.
        if (horizontal && trigger == SwipeTrigger.Right || !horizontal && trigger == SwipeTrigger.Down) {
          closestChild = AllChildrenList.IndexOf(c);
          if (closestChild >= 0 && closestChild < AllChildrenList.Count - 1) {
            c = AllChildrenList[closestChild + 1];
            _cachedContent = c;
          }
          else {
            gameObject.SendMessageUpwards("SetCanvasGroups", true, SendMessageOptions.DontRequireReceiver);
          }
        } else {
          closestChild = AllChildrenList.IndexOf(c);
          if (closestChild < AllChildrenList.Count && closestChild > 0) {
            c = AllChildrenList[closestChild - 1];
            _cachedContent = c;
          } 
          else {
            gameObject.SendMessageUpwards("SetCanvasGroups", true, SendMessageOptions.DontRequireReceiver);
          }
        }
        _swipeTriggered = true;
      }

      /// <summary>
      /// Begins drag mode and resets the delta accumulated over the drag; ignored while inactive.
      /// </summary>
      private void                   OnBeginSwipeDrag (Vector2 position) {
        if (!IsActive())
          return;

        m_PointerStartLocalCursor = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ViewRect, position, m_viewCam, out m_PointerStartLocalCursor);
        m_Dragging = true;
        _draggedDeltaSinceDragStart = Vector2.zero;
        UpdateBounds();
      }

      /// <summary>
      /// Turns the whole drag into release velocity: a 40-unit drag at speed 15 gives 600 units per
      /// second. If no swipe was recognised, canvas groups are re-enabled upward.
      /// </summary>
      private void                   OnEndSwipeDrag () {
        m_Dragging = false;
        m_Velocity = _draggedDeltaSinceDragStart * m_UnrestrictedSwipeSpeed;

        if(m_Horizontal)
          m_Velocity.y = 0;
        if (m_Vertical)
          m_Velocity.x = 0;

        if (!_swipeTriggered) {
          gameObject.SendMessageUpwards("SetCanvasGroups", true, SendMessageOptions.DontRequireReceiver);
        }
        _dragDeltaTime = 0;
        _draggedDeltaSinceDragStart = Vector2.zero;
      }

      /// <summary>
      /// Returns early when the screen point cannot be mapped onto the view plane. The raw screen
      /// delta moves the pages one to one.
      /// </summary>
      private void                   OnSwipeDrag (Vector2 position, Vector2 deltaPosition) {
        if (!IsActive())
          return;

        Vector2 localCursor;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle (m_ViewRect, position, m_viewCam, out localCursor))
          return;

        // Any movement over 2 pixels sends SetCanvasGroups(false) upward.
        if (deltaPosition.magnitude > 2f) {
          gameObject.SendMessageUpwards("SetCanvasGroups", false, SendMessageOptions.DontRequireReceiver);
        }
        // A bar appears and starts fading in only once the drag exceeds 7 pixels on its axis and
        // there is more than one page.
        if (m_HorizontalScrollbar && Mathf.Abs (deltaPosition.x) > 7f && ActiveChildrenList.Count > 1) {
          m_HorizontalScrollbar.gameObject.SetActive (true);
          _fadeScrollbarIn = true;
          _fadeScrollbarOut = false;
        }
        if (m_VerticalScrollbar && Mathf.Abs (deltaPosition.y) > 7f && ActiveChildrenList.Count > 1) {
          m_VerticalScrollbar.gameObject.SetActive (true);
          _fadeScrollbarIn = true;
          _fadeScrollbarOut = false;
        }
        _draggedDeltaSinceDragStart += deltaPosition;
        _dragDeltaTime += Time.deltaTime;
        MoveChildren(deltaPosition);
        if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || Content.anchoredPosition != m_PrevPosition) {
          UpdateScrollbars ();
          UpdatePrevData ();
        }
        UpdateBounds();
      }

      /// <summary>
      /// The scale factor cancels out, so the bar size is simply 1 divided by the active page
      /// count; 4 pages give 0.25. The guard of more than one page also keeps the (Count - 1)
      /// divisor in the normalized positions nonzero.
      /// </summary>
      protected void                 UpdateScrollbars () {
        if (m_HorizontalScrollbar && ActiveChildrenList.Count > 1) {
          m_HorizontalScrollbar.size = (m_ViewRect.rect.width * 0.0065104f) / (m_ViewRect.rect.width * 0.0065104f * ActiveChildrenList.Count);
          if (Content != null) {
            m_HorizontalScrollbar.value = horizontalNormalizedPosition;
          }
        }

        if (m_VerticalScrollbar && ActiveChildrenList.Count > 1) {
          m_VerticalScrollbar.size = (m_ViewRect.rect.height * 0.0065104f) / (m_ViewRect.rect.height * 0.0065104f * ActiveChildrenList.Count);
          if (Content != null) {
            m_VerticalScrollbar.value = verticalNormalizedPosition;
          }
        }
      }

      public Vector2 normalizedPosition {
        get {
          return new Vector2 (horizontalNormalizedPosition, verticalNormalizedPosition);
        }
        set {
          SetHorizontalNormalizedPosition (value.x);
          SetVerticalNormalizedPosition(value.y);
        }
      }

      /// <summary>
      /// This is 0 when the first active child sits at this transform's world x. The distance is
      /// divided by (Count - 1) scaled page spans, so it needs at least one active child, and with
      /// exactly one the divisor is zero.
      /// </summary>
      public float horizontalNormalizedPosition {
        get {
          return (transform.position.x - ActiveChildrenList[0].position.x) / ((m_ViewRect.rect.width * 0.0065104f) * (ActiveChildrenList.Count - 1));
        }
        set {
          SetHorizontalNormalizedPosition (value);
        }
      }

      public float verticalNormalizedPosition {
        get {
          // The sign is reversed compared with horizontal because pages stack downward (negative
          // y) while UI y grows upward.
          return (ActiveChildrenList[0].position.y - transform.position.y) / ((m_ViewRect.rect.height * 0.0065104f) * (ActiveChildrenList.Count - 1));
        }
        set {
          SetVerticalNormalizedPosition (value);
        }
      }

      /// <summary>
      /// Inverse of horizontalNormalizedPosition. It builds a world point from the value, converts
      /// it into view-local space, adds half of the first child's width, and shifts all pages so
      /// that the first child's anchored x matches. Shifts of 0.01 or less are skipped.
      /// </summary>
      private void                   SetHorizontalNormalizedPosition (float value) {
        UpdateBounds();
        if (Content != null) {
          Vector2 globalMousePos = new Vector2(-(value * ((m_ViewRect.rect.width * 0.0065104f) * (ActiveChildrenList.Count - 1)) - transform.position.x), 0);
          Matrix4x4 worldToViewMatrix = m_ViewRect.worldToLocalMatrix;
          Vector3 localMousePos = worldToViewMatrix.MultiplyPoint(globalMousePos);
          localMousePos.x += ActiveChildrenList[0].rect.width / 2f;

          float delta = localMousePos.x - ActiveChildrenList[0].anchoredPosition.x;
          if (Mathf.Abs(delta) > 0.01f) {
            MoveChildren(new Vector2(delta, 0));
          }
        }
      }

      private void                   SetVerticalNormalizedPosition (float value) {
        UpdateBounds();
        if (Content != null) {
          Vector2 globalMousePos = new Vector2(0, -(value * ((m_ViewRect.rect.height * 0.0065104f) * (ActiveChildrenList.Count - 1)) - transform.position.y));
          Matrix4x4 worldToViewMatrix = m_ViewRect.worldToLocalMatrix;
          Vector3 localMousePos = worldToViewMatrix.MultiplyPoint(globalMousePos);
          localMousePos.y += ActiveChildrenList[0].rect.height / 2f;

          float delta = localMousePos.y - ActiveChildrenList[0].anchoredPosition.y;
          if (Mathf.Abs(delta) > 0.01f) {
            MoveChildren(new Vector2(0, delta));
          }
        }
      }

      /// <summary>
      /// After layout, refreshes bounds and scrollbars and stores the snapshots used for change
      /// detection.
      /// </summary>
      public virtual void            Rebuild (CanvasUpdate executing) {
        if (executing == CanvasUpdate.PostLayout) {
          UpdateBounds ();
          UpdateScrollbars ();
          UpdatePrevData ();
        }
      }

      /// <summary>
      /// With no page, the position snapshot becomes zero so the next comparison still works.
      /// </summary>
      private void                   UpdatePrevData () {
        if (Content == null) {
          m_PrevPosition = Vector2.zero;
        } else {
          m_PrevPosition = Content.anchoredPosition;
        }
        m_PrevViewBounds = m_ViewBounds;
        m_PrevContentBounds = m_ContentBounds;
      }

      /// <summary>
      /// Requires at least one active child; otherwise indexing throws.
      /// </summary>
      protected void                 ResetContentToFirstPage () {
        _cachedContent = ActiveChildrenList[0];
      }

      protected void                 ResetCachedContents () {
        _cachedContent = null;
      }

      /// <summary>
      /// When the page is smaller than the view on an axis, the content bounds are widened to the
      /// view size and shifted by the pivot so that CalculateOffset does not pull on that axis.
      /// Example: a view 1080 wide, a page 800 wide and a pivot x of 0 give an excess of 280, which
      /// moves the centre by +140.
      /// </summary>
      protected void                 UpdateBounds () {
        m_ViewBounds = new Bounds (m_ViewRect.rect.center, m_ViewRect.rect.size);
        m_ContentBounds = GetBounds ();
        if (Content == null) {
          return;
        }
        Vector3 contentSize = m_ContentBounds.size;
        Vector3 contentPos = m_ContentBounds.center;
        Vector3 excess = m_ViewBounds.size - contentSize;

        if (horizontal && excess.x > 0) {
          contentPos.x -= excess.x * (Content.pivot.x - 0.5f);
          contentSize.x = m_ViewBounds.size.x;
        }
        if (vertical && excess.y > 0) {
          contentPos.y -= excess.y * (Content.pivot.y - 0.5f);
          contentSize.y = m_ViewBounds.size.y;
        }
        m_ContentBounds.size = contentSize;
        m_ContentBounds.center = contentPos;
      }

      /// <summary>
      /// Projects the current page's four world corners into view-local space and boxes them, or
      /// returns an empty Bounds when there is no page. m_Corners is reused to avoid allocating
      /// every call.
      /// </summary>
      private Bounds                 GetBounds() {
        if (Content == null) {
          return new Bounds();
        }
        Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Matrix4x4 worldToLocalMatrix = m_ViewRect.worldToLocalMatrix;
        Content.GetWorldCorners(m_Corners);
        for (int j = 0; j < 4; j++) {
          Vector3 v = worldToLocalMatrix.MultiplyPoint3x4 (m_Corners [j]);
          vMin = Vector3.Min (v, vMin);
          vMax = Vector3.Max (v, vMax);
        }
        Bounds bounds = new Bounds (vMin, Vector3.zero);
        bounds.Encapsulate (vMax);
        return bounds;
      }

      private readonly Vector3[]     m_Corners = new Vector3[4];

      /// <summary>
      /// Returns the correction that brings a page edge back to the view edge. Example: a view
      /// min.x of -540 and a page min.x of -500 give an offset x of -40. Vertically the top edge is
      /// checked first. This file always passes a zero delta.
      /// </summary>
      private Vector3                CalculateOffset (Vector2 delta) {
        Vector3 offset = Vector3.zero;

        Vector2 min = m_ContentBounds.min;
        Vector2 max = m_ContentBounds.max;

        if (m_Horizontal) {
          min.x += delta.x;
          max.x += delta.x;
          if (min.x > m_ViewBounds.min.x) {
            offset.x = m_ViewBounds.min.x - min.x;
          } else if (max.x < m_ViewBounds.max.x) {
            offset.x = m_ViewBounds.max.x - max.x;
          }
        }

        if (m_Vertical) {
          min.y += delta.y;
          max.y += delta.y;
          if (max.y < m_ViewBounds.max.y) {
            offset.y = m_ViewBounds.max.y - max.y;
          } else if (min.y > m_ViewBounds.min.y) {
            offset.y = m_ViewBounds.min.y - min.y;
          }
        }

        return offset;
      }

      [ContextMenu ("Sort Based on Scroll Movement")]
      public void                    SortBasedOnScrollMovement (bool reset = true) {
        ActiveChildrenList.Clear();
        for (var i = 0; i < transform.childCount; i++) {
          ActiveChildrenList.Add(transform.GetChild (i).GetComponent<RectTransform> ());
        }
        if (m_Horizontal) {
          ActiveChildrenList.Sort(Sorting.SortHorizontal);
        } else {
          ActiveChildrenList.Sort(Sorting.SortVertical);
        }
        if (reset) {
          ResetChildPositions();
        }
      }

      [ContextMenu ("Sort Alphabetically")]
      public void                    SortAlphabetically () {
        ActiveChildrenList.Clear();
        for (var i = 0; i < transform.childCount; i++) {
          ActiveChildrenList.Add(transform.GetChild(i).GetComponent<RectTransform>());
        }
        ActiveChildrenList.Sort(Sorting.SortByName);
      }

      /// <summary>
      /// Uses activeSelf, so a child hidden only by an inactive parent still counts as active.
      /// </summary>
      public void                    UpdateChildrenLists () {
        ActiveChildrenList.Clear();
        AllChildrenList.Clear();
        for (var i = 0; i < transform.childCount; i++) {
          RectTransform child = transform.GetChild(i).GetComponent<RectTransform>();
          AllChildrenList.Add(child);
          if (child.gameObject.activeSelf)
            ActiveChildrenList.Add(child);
        }
      }

      /// <summary>
      /// Horizontal pages go to (i - 1) * itemSize, so with 1080 the x positions are -1080, 0, 1080
      /// and so on. Vertical pages go to -i * itemSize. The child at index 0 is deactivated.
      /// </summary>
      private void                   ResetChildPositions () {
        for (int i = 0; i < AllChildrenList.Count; i++) {
          RectTransform child = AllChildrenList[i];
          child.anchoredPosition = m_Horizontal
              ? new Vector3((i - 1) * itemSize, child.anchoredPosition.y, 0.0f)
              : new Vector3(child.anchoredPosition.x, -i * itemSize, 0.0f);
          if (i - 1 < 0) {
            child.gameObject.SetActive(false);
          }
        }
      }

      /// <summary>
      /// Shifts every page, inactive ones included, so their spacing is kept. When Content changes
      /// outside a jump, it reports PREV for a positive x or negative y offset and NEXT for the
      /// opposite, then records the new page.
      /// </summary>
      protected void                 MoveChildren (Vector2 offset) {
        if (!m_Horizontal) offset.x = 0;
        if (!m_Vertical)   offset.y = 0;

        for (var i = 0; i < AllChildrenList.Count; i++) {
          RectTransform child = AllChildrenList [i];
          child.anchoredPosition += offset;
        }
        RectTransform currentRT = Content;
        if (currentRT != m_CurrentPage && !m_JumpToPage) {
          if (offset.x > 0 || offset.y < 0) {
            UpdatePageSelection (ScrollDirection.PREV);
          } 
          else if (offset.x < 0 || offset.y > 0) {
            UpdatePageSelection (ScrollDirection.NEXT);
          } 
          m_CurrentPage = currentRT;
        }
      }

      /// <summary>
      /// Compares world-space distances to the viewport centre, skipping null and inactive entries;
      /// returns null when none qualify.
      /// </summary>
      private RectTransform          GetClosestChild () {
        Vector2 center = m_ViewRect.TransformPoint(m_ViewRect.rect.center);

        float dist = float.MaxValue;
        RectTransform closestChild = null;

        int count = ActiveChildrenList.Count;
        for (int i = 0, l = count; i < l; i++) {
          RectTransform target = ActiveChildrenList[i];
          float d = 0;
          if (target != null) {
            d = Vector2.Distance (target.position, center);
          }
          if (target != null && d < dist && target.gameObject.activeSelf) {
            dist = d;
            closestChild = target;
          }
        }
        return closestChild;
      }

      /// <summary>
      /// Prefers the pinned page while it is active and otherwise falls back to the nearest page;
      /// returns null with no active children.
      /// </summary>
      private RectTransform          GetCurrentContent () {
        if (ActiveChildrenList.Count == 0)
          return null;

        RectTransform closestChild = null;
        closestChild = _cachedContent;
        if (closestChild == null || !closestChild.gameObject.activeSelf) {
          closestChild = GetClosestChild ();
        }
        return closestChild;
      }

      /// <summary>
      /// Clearing m_Dragging on lock makes LateUpdate leave drag mode right away.
      /// </summary>
      private void                   RefreshSwipeLock () {
        if (Locked) {
          m_Dragging = false;
          DisableOwnSwipe();
        } else {
          EnableOwnSwipe();
        }
      }

      /// <summary>
      /// Being active here also requires the view to be unlocked and to have a current page.
      /// </summary>
      public override bool           IsActive () {
        return !Locked && base.IsActive() && Content != null;
      }

      /// <summary>
      /// Hook for subclasses, called by MoveChildren when the current page changes.
      /// </summary>
      protected virtual void         UpdatePageSelection (ScrollDirection dir) {}

      Transform ICanvasElement.transform {
        get {
          return transform;
        }
      }

      bool ICanvasElement.IsDestroyed () {
        return IsDestroyed ();
      }
    }
  }
