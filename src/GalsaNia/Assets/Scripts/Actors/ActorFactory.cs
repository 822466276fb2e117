/*
 * Static helpers that build the look of character actors. Colour lists come from a config passed
 * to SetFactoryConfig, which has to be called before any colour member is used. RandomizeVariants
 * and CustomizeVariantWithPartNames switch variant GameObjects on and off under children whose
 * names end in "_geometry". The list returned by RandomizeVariants can be passed back to
 * CustomizeVariantWithPartNames to show the same variants again. MeshBake merges every skinned
 * mesh under an actor into one renderer with a shared bone list, removes the original renderer
 * subtrees and rebinds the Animator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Dye;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    public class ActorFactory
    {
        /// <summary>
        /// Null until SetFactoryConfig runs; every colour member reads through it.
        /// </summary>
        private static IActorFactoryConfig _config;

        public static void SetFactoryConfig(IActorFactoryConfig config)
        {
            _config = config;
        }

        public static void RandomizeColors(Material material)
        {
            // Each of the five shader colour slots gets its own independent random pick from the
            // matching config list.
            material.SetColor("_ColorA", PickRandom(_config.HairColors));
            material.SetColor("_ColorB", PickRandom(_config.SkinColors));
            material.SetColor("_ColorC", PickRandom(_config.ClothColors));
            material.SetColor("_ColorD", PickRandom(_config.ShoeColors));
            material.SetColor("_ColorE", PickRandom(_config.AccessoryColors));
        }

        public static IList<Color> HairColors
        {
            get
            {
                return _config.HairColors;
            }
        }


        public static IList<Color> SkinColors
        {
            get
            {
                return _config.SkinColors;
            }
        }

        public static IList<Color> ClothColors
        {
            get
            {
                return _config.ClothColors;
            }
        }

        public static IList<Color> ShoeColors
        {
            get
            {
                return _config.ShoeColors;
            }
        }

        public static IList<Color> AccessoryColors
        {
            get
            {
                return _config.AccessoryColors;
            }
        }

        public static IList<DyeInfo> DyeColors
        {
            get
            {
                return _config.DyeColors;
            }
        }

        private static Color PickRandom(IList<Color> source)
        {
            // The int overload of Random.Range excludes its maximum, so for Count 3 the index is
            // 0, 1 or 2.
            return source.ElementAt(UnityEngine.Random.Range(0, source.Count));
        }


        /// <summary>
        /// Merges all SkinnedMeshRenderers under instance into one renderer on a new
        /// "baked_geometry" child that uses the given material, then destroys the original renderer
        /// subtrees.
        /// </summary>
        public static void MeshBake(GameObject instance, Material material)
        {
            //grab all renderers
            var smrs = instance.GetComponentsInChildren<SkinnedMeshRenderer>();

            var combineInstances = new List<CombineInstance>();
            var boneTransforms = new List<Transform>();
            var bindPoses = new List<Matrix4x4>();
            var boneWeights = new List<BoneWeight>();

            // Maps each distinct bone Transform to its index in the merged arrays, so a bone
            // shared by several renderers appears once.
            var boneTransformLookup = new Dictionary<Transform, int>();

            //collect bones information
            foreach (var smr in smrs)
            {
                var smBone = smr.bones;
                var smBindPoses = smr.sharedMesh.bindposes;

                // A renderer's bones and its mesh's bindposes are parallel arrays, so index i
                // pairs a bone with its bind pose.
                for (var i = 0; i < smBone.Length; i++)
                {
                    var tr = smBone[i];
                    var bp = smBindPoses[i];

                    //create the new bind pose
                    if (!boneTransformLookup.ContainsKey(tr))
                    {
                        var idx = boneTransforms.Count;

                        boneTransformLookup[tr] = idx;
                        boneTransforms.Add(tr);
                        bindPoses.Add(bp);
                    }
                }

                //process the bone weight
                var smBoneWeights = smr.sharedMesh.boneWeights;
                foreach (var smBoneWeight in smBoneWeights)
                {
                    var boneWeight = smBoneWeight;
                    // Turns a renderer-local bone index into a merged index: if this renderer's
                    // bone 1 is a new bone stored at merged index 5, a weight on index 1 becomes
                    // index 5.
                    boneWeight.boneIndex0 = boneTransformLookup[smBone[smBoneWeight.boneIndex0]];
                    boneWeight.boneIndex1 = boneTransformLookup[smBone[smBoneWeight.boneIndex1]];
                    boneWeight.boneIndex2 = boneTransformLookup[smBone[smBoneWeight.boneIndex2]];
                    boneWeight.boneIndex3 = boneTransformLookup[smBone[smBoneWeight.boneIndex3]];
                    // Weights are appended in renderer order, the same order the combine instances
                    // are built below, so the combined vertices line up with their weights.
                    boneWeights.Add(boneWeight);
                }
            }

            //input meshes
            foreach (var smr in smrs)
            {
                var combineInstance = new CombineInstance();
                combineInstance.mesh = smr.sharedMesh;
                // CombineMeshes applies this matrix, so each source mesh's vertices are placed by
                // their renderer's world transform.
                combineInstance.transform = smr.transform.localToWorldMatrix;
                combineInstances.Add(combineInstance);
            }

            //output mesh/renderer
            var instanceRoot = new GameObject("baked_geometry");
            // The output sits under the actor at identity local position and rotation.
            instanceRoot.transform.parent = instance.transform;
            instanceRoot.transform.localPosition = Vector3.zero;
            instanceRoot.transform.localRotation = Quaternion.identity;


            {
                var instanceSmr = instanceRoot.AddComponent<SkinnedMeshRenderer>();
                instanceSmr.bones = boneTransforms.ToArray();
                instanceSmr.rootBone = FindRoot(boneTransforms);

                instanceSmr.sharedMesh = new Mesh();
                // The first true merges all submeshes into one, which matches the single material
                // set below; the second applies each instance's matrix.
                instanceSmr.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
                // Weights and bind poses are set after combining because CombineMeshes builds the
                // new mesh's vertex data.
                instanceSmr.sharedMesh.boneWeights = boneWeights.ToArray();
                instanceSmr.sharedMesh.bindposes = bindPoses.ToArray();
                instanceSmr.sharedMaterial = material;

                // Bounds are recomputed from the combined vertices.
                instanceSmr.sharedMesh.RecalculateBounds();
            }

            // Removes the original renderers so the meshes are not drawn twice; the new
            // baked_geometry child is not among smrs, so it survives.
            Prune(instance.transform, smrs);

            var animator = instance.GetComponent<Animator>();
            // Rebind makes the Animator pick up the changed hierarchy.
            animator.Rebind();
        }


        /// <summary>
        /// For each renderer, climbs the parents to the ancestor directly below breakingPoint and
        /// destroys that whole subtree; the HashSet handles several renderers that share one top
        /// child.
        /// </summary>
        static void Prune(Transform breakingPoint, SkinnedMeshRenderer[] smrs)
        {
            var deadSet = new HashSet<GameObject>();

            foreach (var s in smrs)
            {
                var t = s.gameObject.transform;

                Transform child = null;
                while (t != null && t != breakingPoint)
                {
                    child = t;
                    t = child.parent;
                }

                deadSet.Add(child.gameObject);
            }

            foreach (var dead in deadSet)
            {
                // Destroy takes effect at the end of the frame, so unparenting first takes the
                // object out of the hierarchy at once.
                dead.transform.SetParent(null);
                GameObject.Destroy(dead);
            }

            deadSet.Clear();
        }

        /// <summary>
        /// Starts at the first bone and climbs parents while they are still in the list, returning
        /// the highest one. For example, with spine and hips in the list and hips' parent not in
        /// it, starting at spine returns hips. The list must not be empty, because First throws on
        /// an empty list.
        /// </summary>
        static Transform FindRoot(List<Transform> combinedBones)
        {
            var t = combinedBones.First();
            Transform root = null;
            while (t != null && combinedBones.Contains(t))
            {
                root = t;
                t = root.parent;
            }

            return root;
        }


        /// <summary>
        /// Under each "_geometry" category, every slot child turns on the variants whose names are
        /// in activePartNames and turns the rest off.
        /// </summary>
        public static void CustomizeVariantWithPartNames(GameObject instance, IEnumerable<string> activePartNames)
        {
            foreach (Transform categoryTransform in instance.transform)
            {
                if (!categoryTransform.name.EndsWith("_geometry")) { continue; }
                foreach (Transform variantParentTransform in categoryTransform)
                {
                    var hitSomething = false;
                    foreach (Transform variantTransform in variantParentTransform)
                    {
                        if (activePartNames.Contains(variantTransform.gameObject.name))
                        {
                            variantTransform.gameObject.SetActive(true);
                            hitSomething = true;
                        }
                        else
                        {
                            variantTransform.gameObject.SetActive(false);
                        }
                    }


                    // When no variant in a slot matched, the slot's first child is turned on so
                    // the part is not left blank.
                    if (hitSomething == false)
                    {
                        //This early binds us to showing the first element on body parts that we don't know about
                        foreach (Transform variantTransform in variantParentTransform)
                        {
                            variantTransform.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns on one random child per slot under each "_geometry" category and returns the
        /// chosen names in traversal order.
        /// </summary>
        public static List<string> RandomizeVariants(GameObject instance)
        {
            var results = new List<string>();
            foreach (Transform categoryTransform in instance.transform)
            {
                if (!categoryTransform.name.EndsWith("_geometry")) { continue; }

                foreach (Transform variantParentTransform in categoryTransform)
                {
                    var count = variantParentTransform.childCount;

                    var idx = UnityEngine.Random.Range(0, count);

                    foreach (Transform variantTransform in variantParentTransform)
                    {
                        variantTransform.gameObject.SetActive(false);
                    }

                    // Every sibling was turned off just before, so exactly this one child stays
                    // active in the slot.
                    variantParentTransform.GetChild(idx).gameObject.SetActive(true);
                    results.Add(variantParentTransform.GetChild(idx).gameObject.name);
                }
            }

            return results;
        }
    }
}
