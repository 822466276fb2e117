/*
 * Confirm button for the skill popup: it shows the notification's firework and runs the normal
 * button handling one second later, so the popup closes after the effect.
 */
using System.Collections;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.Scripts
{
    public class ChooseSkillNotificationButton : NotificationButton
    {
        #region Constructors

        public ChooseSkillNotificationButton(string label, NotificationDelegate handler = null) : base (label, handler)
        {
        }

        #endregion

        #region Public functions

        override public void OnUIButtonClicked(GameObject go)
        {
            // If the notification is not a ChooseSkillNotification, the click does nothing at all,
            // not even the base handling.
            ChooseSkillNotification chooseSkillNotification = Notification as ChooseSkillNotification;
            if (chooseSkillNotification == null)
                return;

            chooseSkillNotification.ShowFireWork();
            // The coroutine is started on the notification's MonoBehaviour.
            chooseSkillNotification.StartCoroutine(ClosePopupDelayed(go));
        }

        private IEnumerator ClosePopupDelayed(GameObject go)
        {
            yield return new WaitForSeconds(1);
            base.OnUIButtonClicked(go);
        }

        #endregion
    }
}
