/*
 * Holds the fixed values the cross-promotion module sends for one game and user, and writes them
 * as the JSON string passed to the WebView page.
 */
namespace Alvario.Modules.Crosspromotion2
{
    /// <summary>
    /// Cross promotion game data that will be sent to the crosspromo end point.
    /// </summary>
    public class CrossPromotionGameData
    {
        /// <summary>
        /// The game id that is cross promoted in this game
        /// </summary>
        public readonly int GameId;

        /// <summary>
        /// The user id.
        /// </summary>
        public readonly string UserId;

        /// <summary>
        /// The custom reward for installing another Game.
        /// </summary>
        public readonly int CustomReward;

        public readonly string Lang;

        public readonly string OS;

        public readonly string Store;

        public CrossPromotionGameData(string userId,
                                      int gameId,
                                      int customReward,
                                      string lang,
                                      string os,
                                      string store)
        {
            this.UserId = userId;
            this.GameId = gameId;
            this.CustomReward = customReward;
            this.Lang = lang;
            this.OS = os;
            this.Store = store;
        }

        /// <summary>
        /// Hand-built JSON: pure_game is a number, customReward, lang, os and store are quoted
        /// strings, and userId is inserted as stored, without quotes. For example, game 7, reward 0
        /// and user "42" give {"pure_game":7,"customReward":"0",...,"userId":42}.
        /// </summary>
        public string ToJsonString()
        {
            return
                "{\"pure_game\":" + GameId + ",\"customReward\":\"" + CustomReward + "\",\"lang\":\"" + Lang + "\",\"os\":\"" + OS + "\",\"store\":\"" + Store + "\"" + ",\"userId\":" + UserId + "}";
        }
    }
}
