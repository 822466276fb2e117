/*
 * Notification that, once initialised, keeps rotating a glow image by Speed times the frame time.
 * The rotation loop has no exit condition of its own.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    internal class HelpedFriendNotification : StandardNotification
    {
        public Image ImgGlow;
        public float Speed = 15f;

        protected override void Init()
        {
            base.Init();
            StartCoroutine(RotateGlow());
        }

        private IEnumerator RotateGlow()
        {
            while (true)
            {
                // Scaling by Time.deltaTime keeps the rotation frame-rate independent: with Speed
                // 15 and a 0.02 s frame, the glow turns 0.3 degrees.
                ImgGlow.transform.Rotate(ImgGlow.transform.forward, Time.deltaTime * Speed);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
