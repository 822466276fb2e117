/*
 * Carries a tooltip's text, optional icon and the trigger that showed it. PrefabName
 * "StandardToolTip" is the prefab ToolTipManager loads from Prefabs/UI/ToolTips, and subclasses
 * can override it to use another view.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
    /// <summary>
    /// Handles the default tool tip
    /// </summary>
	public class ToolTipConfig : IToolTipConfig
	{
		public ToolTipConfig(string text, BaseToolTipTrigger trigger, Sprite icon = null)
		{
			Text = text;
			Trigger = trigger;
            Icon = icon;
		}

        public virtual string PrefabName
        {
            get
            {
                return "StandardToolTip";
            }
        }

		public string Text
		{
			get;
			private set;
		}
        
        public Sprite Icon
        {
            get;
            private set;
        }
        
		public BaseToolTipTrigger Trigger
		{
			get;
			private set;
		}
	}
}
