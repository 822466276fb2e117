/*
 * Lets only the top window's scroll views accept input. On Awake it subscribes through the message
 * bus to window and popup open/close messages and to SwipeControlMessage. A block message disables
 * every WrappedScrollView under this object. A release message, or any window or popup change,
 * first disables them all and then re-enables only those inside the last BaseWindow found among
 * the children, or every one of them when no window is found.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace Galsania.Quatatia.Helper
{ /// <summary>
  /// Reliable touches and swipes for on demand and message based reenabling of swipecontrols
  /// </summary>
  public class ReliableSwipeControlSystem : MonoBehaviour
  {
    private IMessageBus _bus;

    public GameObject PopUpsParent;

    public void Awake()
    {
      _bus = ServiceLocator.Instance.GetService<IMessageBus>();
      _bus.Subscribe<WindowOpenedMessage>(OnSwipeListOrderMayhaveChanged);
      _bus.Subscribe<WindowClosedMessage>(OnSwipeListOrderMayhaveChanged);
      _bus.Subscribe<PopupOpenedMessage>(OnSwipeListOrderMayhaveChanged);
      _bus.Subscribe<PopupClosedMessage>(OnSwipeListOrderMayhaveChanged);
      _bus.Subscribe<SwipeControlMessage>(OnSwipeControlMessage);
    }

    private void OnSwipeListOrderMayhaveChanged(MessageBase msg)
    {
      RefreshSwipes();
    }

    private void OnSwipeControlMessage(SwipeControlMessage msg)
    {
      switch (msg.Type)
      {
        case SwipeControlMessage.BLOCK_SWIPECONTROLS:
          DisableAllSwipes();
          break;
        case SwipeControlMessage.RELEASE_SWIPECONTROLS:
          RefreshSwipes();
          break;
      }
    }

    private void DisableAllSwipes()
    {
      var swipes = GetComponentsInChildren<WrappedScrollView>();
      // All is used only for its side effect; each lambda assignment evaluates to true, so every
      // element is visited.
      swipes.All(each => each.InputDisable = true);
    }

    private void RefreshSwipes()
    {
      var swipes = GetComponentsInChildren<WrappedScrollView>();
      swipes.All(each => each.InputDisable = true);
      // GetComponentsInChildren returns components in depth-first hierarchy order, so the last
      // BaseWindow is the one treated as visible.
      var windows = GetComponentsInChildren<BaseWindow>();
      // Inactive objects are not returned by default, so deactivated windows do not count here and
      // inactive scroll views are left untouched.
      if (windows.Count() > 0)
      {
        var w = windows.LastOrDefault();
        if (w != null)
        {
          var visibleWindowsSwipelists = w.GetComponentsInChildren<WrappedScrollView>();
          foreach (var swipe in visibleWindowsSwipelists)
            swipe.InputDisable = false;
        }
      }
      else
      {
        // With no window present, every scroll view under this object is enabled again.
        foreach (var swipe in swipes)
          swipe.InputDisable = false;
      }
    }
  }
}
