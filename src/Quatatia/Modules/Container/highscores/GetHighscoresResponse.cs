/*
 * Target of JSON deserialization for the highscores call. "highscores" becomes the list of ranking
 * tables and "next_update" the refresh time that HighscoresManager waits for.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.highscores
{
    public class GetHighscoresResponse
    {
        public GetHighscoresResponse()
        {
        }

        [JsonProperty("highscores")]
        public List<HighscoresList> HighscoreLists
        {
            get;
            set;
        }

        [JsonProperty("next_update")]
        public DateTime NextRefresh
        {
            get;
            set;
        }
    }
}
