/*
 * Data for a help prompt: clicks made, clicks needed, time before losing, animation length and
 * info text.
 */
using GalsaNia.Quatatia.Modules.Info;

namespace GalsaNia.Quatatia.Modules.PlayerHelp
{
    public class PlayerHelpIngameInfoConfig : IIngameInfoConfig
    {
        public int Clicks { get; set;}
        public int ClicksNeeded { get; set;}
        public float TimeBeforeLose { get;set;}
        public float AnimationDuration { get; set; }
        public string InfoText { get; set; }
    }
}
