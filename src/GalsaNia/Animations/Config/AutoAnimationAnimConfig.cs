using System.Collections.Generic;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// One candidate animation of an activity: its name, the state the actor is in after it (e.g.
    /// "walk") and free properties such as its chance or the direction it moves in.
    /// </summary>
    public class AutoAnimationAnimConfig
    {
        public AutoAnimationAnimConfig(string name, string targetState, IDictionary<string, string> properties = null)
        {
            Name = name;
            TargetSate = targetState ?? string.Empty;
            Properties = new AnimationProperties(properties);
        }

        public string Name { get; private set; }

        public string TargetSate { get; private set; }

        public AnimationProperties Properties { get; private set; }
    }
}
