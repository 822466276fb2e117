using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Info;
using UnityEngine.UI;

namespace GalsaNia.GameCore.UI.TimeSkip
{
    // The ingame info of a time skip decoration: how many skips it has left.
    public class TimeSkipDecoIngameInfo : IngameInfo
    {
        public Text SkipsLeftLabel;

        public override void Init()
        {
            base.Init();

            var deco = Entity != null ? Entity.GetModule<TimeSkipDecoDataProvider>() : null;
            if (SkipsLeftLabel != null && deco != null && deco.Data != null && deco.Template != null)
            {
                SkipsLeftLabel.text = (deco.Template.MaxSkips - deco.Data.times_used).ToString();
            }
        }

        // The use button: the player then taps the building that takes the time skip.
        public void UseTimeSkip()
        {
            Entity.GetModule<TimeSkipDecoDataProvider>().UseTimeSkip();
        }
    }
}
