/*
 * Chamber data type for the highscores chamber. It adds nothing to VOContainerChamber.
 */
using Newtonsoft.Json;

namespace Quatatia.Modules.Container.highscores
{
    [System.Serializable]
    [JsonObject]
    public class VOHighscoresChamber : VOContainerChamber
    {
        public VOHighscoresChamber()
        {
        }
    }
}
