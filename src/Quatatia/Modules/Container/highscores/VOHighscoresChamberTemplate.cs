/*
 * JSON-serializable template type for the highscores chamber. It adds no members to
 * VOContainerChamberTemplate.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quatatia.Modules.Container.highscores
{
    [System.Serializable]
    [JsonObject]
    public class VOHighscoresChamberTemplate : VOContainerChamberTemplate
    {
        public VOHighscoresChamberTemplate()
        {

        }
    }
}
