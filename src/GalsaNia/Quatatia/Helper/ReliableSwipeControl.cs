/*
 * Coroutine-driven swipe detection for a scroll view. SwipeInput polls Unity's touches on every
 * fixed-update step, or mouse buttons 0–2 when there are no touches. It reports drag begin,
 * per-step drag deltas and drag end through callbacks. When a finished drag's total displacement
 * exceeds the scroll view's NextPageThreshold, it converts that displacement into a SwipeTrigger
 * according to SwipeType. Start and last positions are tracked per finger id or per button index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Scripts.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
  public class ReliableSwipeControl
  {
    public delegate void BeginDragEvent(Vector2 position);

    public delegate void DragEvent(Vector2 position, Vector2 deltaPosition);

    public delegate void EndDragEvent();

    public delegate bool HitCheck(Vector2 input);

    private const float swipeThreshold = 20;
    private SwipeDirection _swipeType;

    public SwipeDirection SwipeType
    {
      get
      {
        return _swipeType;
      }
      set
      {
        _swipeType = value;
      }
    }

    /// <summary>
    /// Maps a displacement to the trigger opposite its sign: negative x yields Right and negative y
    /// yields Up. For example, (-80, 10) under Horizontal gives Right. Zero on the relevant axis,
    /// or any SwipeType other than Horizontal or Vertical, yields None.
    /// </summary>
    private SwipeTrigger GetSwipeTrigger(Vector2 delta)
    {
      switch (SwipeType)
      {
        case SwipeDirection.Horizontal:
          if (delta.x < 0) return SwipeTrigger.Right;
          if (delta.x > 0) return SwipeTrigger.Left;
          break;
        case SwipeDirection.Vertical:
          if (delta.y < 0) return SwipeTrigger.Up;
          if (delta.y > 0) return SwipeTrigger.Down;
          break;
        default:
          break;
      }
      return SwipeTrigger.None;
    }

    /// <summary>
    /// Never finishes on its own, so the caller has to stop the coroutine. onBeginDrag, onDrag,
    /// onEndDrag, onSwipe and scrollView must be non-null. checkPosition may be null only while
    /// touch input is used, since the mouse path calls it without a check.
    /// </summary>
    public IEnumerator SwipeInput(Action<SwipeTrigger> onSwipe, HitCheck checkPosition, BeginDragEvent onBeginDrag, DragEvent onDrag, EndDragEvent onEndDrag, WrappedScrollView scrollView)
    {
      // activeTouches keeps each finger's Began touch for measuring the total displacement.
      // activeButtons keeps each mouse button's start position. deltaButtons holds the last
      // position per finger or button for per-step deltas.
      var activeTouches = new Dictionary<int, Touch>();
      var activeButtons = new Dictionary<int, Vector3>();
      var deltaButtons = new Dictionary<int, Vector3>();
      while (true)
      {
        // Touches take priority; mouse buttons are examined only in steps with no touches at all.
        if (UnityEngine.Input.touches.Length > 0)
        {
          foreach (var touch in UnityEngine.Input.touches)
          {
            switch (touch.phase)
            {
              case TouchPhase.Began:
                // filter out unrelated input
                if (checkPosition != null && checkPosition(touch.position) == false)
                  continue;

                // process input
                activeTouches[touch.fingerId] = touch;
                deltaButtons[touch.fingerId] = touch.position;
                onBeginDrag(touch.position);

                break;
              case TouchPhase.Ended:
                // End of swipe
                if (activeTouches.ContainsKey(touch.fingerId))
                {
                  // In the touch path onEndDrag fires before the swipe decision; in the mouse path
                  // it fires after.
                  onEndDrag();

                  // Displacement since Began. Example: a start of (100,200) and an end of (40,210)
                  // give (-60,10), magnitude about 60.8; with a threshold of 50 under Horizontal,
                  // this fires Right.
                  var delta = touch.position - activeTouches[touch.fingerId].position;
                  if (delta.magnitude > scrollView.NextPageThreshold)
                    onSwipe(GetSwipeTrigger(delta));

                  activeTouches.Remove(touch.fingerId);
                  deltaButtons.Remove(touch.fingerId);
                }
                break;
              case TouchPhase.Moved:
                // Swipe moved

                if (activeTouches.ContainsKey(touch.fingerId))
                {
                  // Measured from the previous step rather than from Began, so onDrag receives
                  // incremental movement.
                  var deltaPosition = touch.position - (Vector2)deltaButtons[touch.fingerId];
                  deltaButtons[touch.fingerId] = touch.position;
                  onDrag(touch.position, deltaPosition);
                }
                break;
              default:
                break;
            }
          }
        }
        else
        {
          // Buttons 0, 1 and 2 are handled independently, so each can run its own drag at the same
          // time.
          for (int i = 0; i <= 2; ++i)
          {
            // && binds tighter than ||, so a drag begins on a press frame, or when a button is
            // held but not yet tracked.
            if (UnityEngine.Input.GetMouseButtonDown(i) || UnityEngine.Input.GetMouseButton(i) && !activeButtons.ContainsKey(i))
            {
              // filter out unrelated input
              if (checkPosition(UnityEngine.Input.mousePosition) == false)
                continue;

              // process input
              activeButtons[i] = UnityEngine.Input.mousePosition;
              deltaButtons[i] = UnityEngine.Input.mousePosition;
              onBeginDrag(UnityEngine.Input.mousePosition);
            }

            // Also runs in the step where the drag began, so the first onDrag delta is zero.
            if (activeButtons.ContainsKey(i))
            {
              var deltaPosition = (Vector2)(UnityEngine.Input.mousePosition - (Vector3)deltaButtons[i]);
              deltaButtons[i] = UnityEngine.Input.mousePosition;
              onDrag(UnityEngine.Input.mousePosition, deltaPosition);
            }

            // Ends on the release frame or in any step where the button is no longer held.
            if (UnityEngine.Input.GetMouseButtonUp(i) || !UnityEngine.Input.GetMouseButton(i))
            {
              if (activeButtons.ContainsKey(i))
              {
                // End of swipe
                var delta = (Vector2)(UnityEngine.Input.mousePosition - activeButtons[i]);
                if (delta.magnitude > scrollView.NextPageThreshold)
                  onSwipe(GetSwipeTrigger(delta));

                activeButtons.Remove(i);
                deltaButtons.Remove(i);

                onEndDrag();
              }
            }
          }
        }
        // Resumes after the next physics step, so input is sampled at the fixed-update rate.
        yield return new WaitForFixedUpdate();
      }
    }
  }
}
