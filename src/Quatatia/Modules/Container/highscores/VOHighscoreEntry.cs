/*
 * One ranked player row from a highscores table. The JSON key "login" fills Name, and the other
 * keys map one to one.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.highscores
{
    [System.Serializable]
    [JsonObject]
    public class VOHighscoreEntry
    {
        public VOHighscoreEntry()
        {
        }

        [JsonProperty("rank")]
        public int Rank
        {
            get;
            set;
        }

        [JsonProperty("rank_diff")]
        public int RankDiff
        {
            get;
            set;
        }

        [JsonProperty("login")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty("evolevel")]
        public int EvoLevel
        {
            get;
            set;
        }

        /// <summary>
        /// HighscoreEntryViewModel treats a value of -1 as an inactive player.
        /// </summary>
        [JsonProperty("points")]
        public int Points
        {
            get;
            set;
        }
    }
}
