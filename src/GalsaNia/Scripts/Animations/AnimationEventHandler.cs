using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;

namespace GalsaNia.Scripts.Animations
{
    /// <summary>
    /// Receives the events that animation clips raise and passes them to the AnimationModule of
    /// the entity the prefab shows. An event text reads "type:key=value;key=value"; a part without
    /// "=" is the "identifier", so "staging:attach_working_tool" is a staging event with
    /// identifier attach_working_tool.
    /// </summary>
    public class AnimationEventHandler : MonoBehaviour
    {
        public GameEntity Entity { get; set; }

        public void OnAnimationEvent(string eventText)
        {
            if (Entity == null || string.IsNullOrEmpty(eventText))
            {
                return;
            }

            AnimationModule animationModule = Entity.GetModule<AnimationModule>();
            if (animationModule == null)
            {
                return;
            }

            string type = eventText;
            var data = new Dictionary<string, string>();

            int separator = eventText.IndexOf(':');
            if (separator >= 0)
            {
                type = eventText.Substring(0, separator);
                foreach (string part in eventText.Substring(separator + 1).Split(';'))
                {
                    if (part.Length == 0)
                    {
                        continue;
                    }

                    int equals = part.IndexOf('=');
                    if (equals >= 0)
                    {
                        data[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim();
                    }
                    else
                    {
                        data["identifier"] = part.Trim();
                    }
                }
            }

            animationModule.FireEvent(type.Trim(), data);
        }
    }
}
