/*
 * Instantiates copies of cameras and actor objects for a view on the UI3D layer, giving a cloned
 * camera its own render texture and re-linking a cloned actor's animation controller. Cloned
 * cameras start disabled; EnableCameraDelayed, run as a coroutine, turns one on at the end of the
 * frame.
 */
using System.Collections;
using GalsaNia.Animations;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UniExtensions;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    
    public static class EntityCloner
    {
        public static Camera Clone(string name, Camera org, Vector3 pos, Quaternion rot)
        {
            Camera clone = Object.Instantiate(org, pos, rot) as Camera;
            
            // A new texture with the same size, depth and format keeps the clone from rendering
            // into the original's texture; it is assigned only if Create succeeds.
            if (org.targetTexture != null)
            {
                var newTexture = new RenderTexture(
                    org.targetTexture.width,
                    org.targetTexture.height,
                    org.targetTexture.depth,
                    org.targetTexture.format
                );
                
                if (newTexture.Create())
                {
                    newTexture.name = name;
                    clone.targetTexture = newTexture;
                }
            }

            clone.enabled = false;
            clone.name = name;
            
            return clone;
        }
        
        public static GameObject Clone(string name, GameObject org, Vector3 pos, Quaternion rot)
        {
            GameObject clone = UnityEngine.Object.Instantiate(org, pos, rot);
                
            var orgAac = org.GetComponent<AutoAnimationController>();
            var cloneAac = clone.GetComponent<AutoAnimationController>();
            var humanController = clone.GetComponent<HumanActorController>();

            // Needs all three components. The clone's animation controller is re-initialised with
            // the clone's player but the original's resource provider, filter and controller, and
            // the clone's HumanActorController is then replaced by a new one.
            if (humanController != null && orgAac != null && cloneAac != null)
            {
                cloneAac.Initialize(humanController.GetAutoAnimationPlayer(), orgAac.ResourceProvider, orgAac.Filter);
                cloneAac.SetController(orgAac.Controller);
                
                UnityEngine.Object.Destroy((UnityEngine.Object)clone.GetComponent<HumanActorController>());
                clone.AddComponent<HumanActorController>();   
            }
            
            clone.SetLayer(LayerMask.NameToLayer("UI3D"));
            return clone;
        }
        
        public static GameObject Clone(string name, GameEntity entity, Vector3 pos, Quaternion rot)
        {
            // Returns null for a null entity or for a renderer that is not a MeshRenderModule.
            if (entity != null && entity.Renderer is MeshRenderModule) {
                var go = (entity.Renderer as MeshRenderModule).PrefabInstance;
                return Clone(name, go, pos, rot);
            }

            return null;
        }

        public static IEnumerator EnableCameraDelayed(Camera camera)
        {
            yield return new WaitForEndOfFrame();
            camera.enabled = true;
        }
    }
}
