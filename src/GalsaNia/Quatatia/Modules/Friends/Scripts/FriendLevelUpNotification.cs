/*
 * Level-up notification that shows its content text and plays a short firework sequence. After
 * LateInit, nine bursts are set up, each with a random color from a fixed palette and a random
 * offset in one of the four quadrants. A coroutine then spawns one Firework prefab copy per burst,
 * 0.4 seconds apart, as children of the notification. Title, Priority and ShowInForeignPark on the
 * data are not used by this class.
 */
using UnityEngine.UI;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendLevelUpNotification : AbstractNotification<FriendLevelUpNotificationData>
    {
        public Text Content;
        public GameObject Firework;

        /// <summary>
        /// Filled by PrepareFirework and read by StartFirework, so PrepareFirework must run before
        /// the coroutine starts.
        /// </summary>
        private EffectConfig[] _effects { get; set; }

        protected override void ProcessData(FriendLevelUpNotificationData data)
        {
            Content.text = data.Content;
        }

        protected override void LateInit()
        {
            base.LateInit();

            PrepareFirework();
            StartCoroutine(StartFirework());
        }

        protected void PrepareFirework()
        {
            // Components are written as 0–255 values divided by 255, because Unity's Color takes
            // channels in the 0–1 range.
            var colors = new Color[]
            {
                new Color(255f / 255f, 237f / 255f, 133f / 255f),
                new Color(152f / 255f, 131f / 255f, 168f / 255f),
                new Color(250f / 255f, 208f / 255f, 160f / 255f),
                new Color(222f / 255f, 140f / 255f, 143f / 255f),
                new Color(176f / 255f, 215f / 255f, 232f / 255f),
            };

            // These are the range bounds as used below: 200 is the smaller magnitude and 600 the
            // larger one.
            int maxDistance = 200;
            int minDistance = 600;

            // The integer Random.Range excludes its upper bound. So (-600, -200) yields -600 to
            // -201 and (200, 600) yields 200 to 599, keeping each burst at least 200 units from
            // both axes. The sign pair picks the quadrant.
            _effects = new EffectConfig[] {
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)],Position = new Vector2(UnityEngine.Random.Range(-minDistance, -maxDistance), UnityEngine.Random.Range(-minDistance, -maxDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(maxDistance, minDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(-minDistance, -maxDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(maxDistance, minDistance), UnityEngine.Random.Range(-minDistance, -maxDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(maxDistance, minDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(-minDistance, -maxDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)], Position = new Vector2(UnityEngine.Random.Range(-minDistance, -maxDistance), UnityEngine.Random.Range(-minDistance, -maxDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)],  Position = new Vector2(UnityEngine.Random.Range(maxDistance, minDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
                new EffectConfig { EffectColor = colors[UnityEngine.Random.Range(0, colors.Length - 1)],  Position = new Vector2(UnityEngine.Random.Range(-minDistance, -maxDistance), UnityEngine.Random.Range(maxDistance, minDistance))},
            };
        }

        private IEnumerator StartFirework()
        {
            foreach (var effect in _effects)
            {
                // The wait comes before each burst, so the first firework appears 0.4 s after
                // start and the ninth after 3.6 s.
                yield return new WaitForSeconds(.4f);
                ShowFirework(effect);
            }
        }

        private void ShowFirework(EffectConfig c)
        {
            var go = Instantiate(Firework);
            // Position is read with .Value, so every EffectConfig built above must set it, as all
            // nine do.
            go.transform.position = new Vector3(c.Position.Value.x, c.Position.Value.y, 0);
            // With worldPositionStays false, the coordinates just set become the local offset
            // under this notification rather than a world position.
            go.transform.SetParent(transform, false);
        }
    }

    /// <summary>
    /// Data for the level-up notification; only Content is displayed by FriendLevelUpNotification.
    /// </summary>
    public class FriendLevelUpNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
    }
}
