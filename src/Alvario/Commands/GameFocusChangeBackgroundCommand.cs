/*
 * When the app goes to the background, records a timestamp in PlayerPrefs under "lastRequestTime"
 * for the foreground command to read back, and sends the same value as "timestamp".
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using UnityEngine;

namespace Alvario.Commands {
    public class GameFocusChangeBackgroundCommand : AbstractCommand {
        private int _timeStamp = 0;

        public override string CommandName {
            get { return "focusChangedBackground"; }
        }

        protected override void ExecuteCommand() {
			// GetTime is divided by 1000 and truncated to an int, so 5,250 becomes 5.
			_timeStamp = (int)(DateUtils.GetTime() / 1000);
			PlayerPrefs.SetInt("lastRequestTime", _timeStamp);
            Debug.LogWarning("app went to background. saving current timestamp: " + _timeStamp);

        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("timestamp", _timeStamp);
        }
    }
}
