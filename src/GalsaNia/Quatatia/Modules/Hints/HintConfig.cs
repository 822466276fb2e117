/*
 * Settings for one hint. Type, icon, text and priority are fixed at construction, while lifetime,
 * menu buttons, position and dontShowAgain stay settable. DontShowAgain defaults to true, and
 * FriendVisitUi passes false so its progress hint can be shown again on each refresh.
 */
using Alvario.Stonies.Modules.Hints;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HintConfig
    {

        public HintConfig(string hintType, string text, string icon = "", bool showMenuButtons = false, 
            HintPriority priority = HintPriority.Normal, float lifeTime = 0, HintManager.RenderTypes hintPosition = HintManager.RenderTypes.Arbitrarily, bool dontShowAgain = true)
        {
            HintType = hintType;
            Icon = icon;
            Text = text;
            ShowMenuButtons = showMenuButtons;
            Priority = priority;
            LifeTime = lifeTime;
            HintPosition = hintPosition;
            DontShowAgain = dontShowAgain;
        }

        public string HintType { get; private set; }

        public string Icon { get; private set; }

        public string Text { get; private set; }

        public HintPriority Priority { get; private set; }

        public float LifeTime { get; set; }

        public bool ShowMenuButtons { get; set; }

        public HintManager.RenderTypes HintPosition { get; set; }

        public bool DontShowAgain { get; set; }
    }
}
