/*
 * Fires a copy of a template projectile toward a target, tweening the copy's position and
 * destroying it after five seconds.
 */
using UnityEngine;

namespace Alvario.Stonies.Helper {
	public class WeaponHelper : MonoBehaviour {
		public Transform Target;
		public GameObject Projectile;
		public float Time = 0.2f;

        public void Shoot() {
            var projectile = Instantiate(Projectile, Projectile.transform.position,Projectile.transform.rotation);

            if (projectile == null) {
                return;
            }
            // The template is hidden after cloning, so every later clone starts inactive and must
            // be switched on on the next line.
            Projectile.SetActive(false);
            projectile.SetActive(true);
            projectile.transform.SetParent(null);
        
            projectile.transform.LookAt(Target);
            projectile.transform.Rotate(Vector3.right, 90f);
            var tween = iTween.Hash("position", Target.position, "easeType", iTween.EaseType.easeOutCubic, "time", Time);
            iTween.MoveTo(projectile, tween);

            Destroy(projectile, 5f);
	    }
	}
}
