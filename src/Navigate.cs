/*
 * A message asking the window system to open a window type with a navigate action, a window mode
 * and an optional window action. All of these values are fixed when the message is built.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows;

public class Navigate : MessageBase
    {
        /// <summary>
        /// By default the window is fully modal, has no window action and shows the advisor.
        /// </summary>
        public Navigate(object sender, Type windowType, NavigateAction action, WindowMode mode = WindowMode.FullyModal, BaseWindowAction windowAction = null, bool showAdvisor = true)
            : base(sender)
        {
            ScreenType = windowType;
            Action = action;
            Mode = mode;
            WindowAction = windowAction;
            ShowAdvisor = showAdvisor;
        }

        public Type ScreenType { get; private set; }
        public NavigateAction Action { get; private set; }
        public WindowMode Mode { get; private set; }
        public BaseWindowAction WindowAction { get; private set; }
        public bool ShowAdvisor { get; private set; }
    }
