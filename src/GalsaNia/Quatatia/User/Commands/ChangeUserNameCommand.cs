/*
 * A server command that asks to rename the user and handles the reply. AddTransferData puts the
 * requested name in the request under "new_name". When the batch result comes back, ActionDone
 * builds a ChangeUserNameResponse from the reply's "state" and "success" fields. If it succeeded,
 * the new name is stored on the user and in the settings flags. A UserNameChangedMessage is then
 * published whether the change succeeded or failed.
 */
using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.User.Commands {
    public class ChangeUserNameCommand : AbstractCommand {
        private string _name;
        private ISettingsManager _settings;
        private IUserManager _user;


        public ChangeUserNameCommand(IUserManager user, ISettingsManager settings, string name) {
            _name = name;
            _user = user;
            _settings = settings;
        }


        protected override void ExecuteCommand() {
            
        }

        public override void ActionDone(ExecutionBatchResult result) {
            base.ActionDone(result);
            var response = new ChangeUserNameResponse {
                State = result.data["state"].ToString(),
                Success = bool.Parse(result.data["success"].ToString()),
                Username = _name
            };

            if (response.Success) {
                _user.User.Username = response.Username;
                _settings.Settings.AllowFriendRequests = true;
                _settings.Settings.UsernameValidated = true;
                // The accepted name is the login from now on, with the stored password.
                Bootstrap.LoginData login;
                // Vendor logins keep their stored login data untouched; only a stored
                // username/password login is rewritten.
                if (Bootstrap.HasOldLoginData(out login) && !login.VendorLogin) {
                    Bootstrap.SetNewLoginData(response.Username, login.Password);
                }
            }

            _messageBus.Publish(new UserNameChangedMessage(this, response));
        }
        
        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("new_name", _name);
        }


        public override string CommandName => "changeUserName";
    }
}
