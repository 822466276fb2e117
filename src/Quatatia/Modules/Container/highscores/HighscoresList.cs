/*
 * One ranking table as sent by the server, identified by its type and filter pair. Its rows are
 * read from the JSON key "user", and HighscoresManager finds tables by matching that pair.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.highscores
{
    [System.Serializable]
    [JsonObject]
    public class HighscoresList
    {
        public HighscoresList()
        {

        }

        [JsonProperty("type")]
        public HighscoresType Type
        {
            get; set;
        }

        [JsonProperty("filter")]
        public HighscoresFilter Filter
        {
            get; set;
        }

        [JsonProperty("user")]
        public List<VOHighscoreEntry> Entries
        {
            get; set;
        }
    }
}
