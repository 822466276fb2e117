/*
 * Reads back the timestamp stored by the background command and sends it as "timestamp", or sends
 * 0 when none was ever saved.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using UnityEngine;

namespace Alvario.Commands {
    public class GameFocusChangeForegroundCommand : AbstractCommand {
        private int _timeStamp = 0;

        public override string CommandName {
            get { return "focusChangedForeground"; }
        }

        protected override void ExecuteCommand() {
		
			// The key is read but never removed, so every foreground event until the next
			// background event reports the same saved value.
			if (PlayerPrefs.HasKey("lastRequestTime")) {				
				_timeStamp = PlayerPrefs.GetInt("lastRequestTime");

				Debug.LogWarning("app went to foreground (found saved timestamp). savedtimestamp: " + _timeStamp);			
			
			} else {
				_timeStamp = 0;
				Debug.LogWarning("app went to foreground (no timestamp saved). savedtimestamp: " + _timeStamp);						
			
			}
			
			
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("timestamp", _timeStamp);
        }
    }
}
