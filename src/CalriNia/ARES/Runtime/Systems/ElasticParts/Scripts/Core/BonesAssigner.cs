/*
 * Turns a generated mesh into a skinned mesh driven by a chain of transforms. It adds or reuses a
 * SkinnedMeshRenderer on the target object and uses each transform as a bone, in list order.
 * AssignMeshToBones does all the work: it merges the last two vertex groups, fills bones and bind
 * poses, then weights, and writes both into the mesh before giving it to the renderer. The
 * constructor only copies its inputs.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    public class BonesAssigner
    {
        /// <summary>
        /// Number of consecutive vertex groups mapped to one bone; it must be above zero, since
        /// CalculateWeights takes j % density.
        /// </summary>
        private readonly int density;

        private readonly Mesh targetMesh;
        private readonly Material targetMaterial;
        private readonly List<VertexGroup> vertexGroups;
        private readonly List<Transform> transforms;
        private readonly GameObject targetGo;

        public BonesAssigner(
            GameObject targetGo,
            Mesh targetMesh,
            Material targetMaterial,
            IEnumerable<VertexGroup> vertexGroups,
            IEnumerable<Transform> transforms,
            int density)
        {
            this.density = density;
            this.targetMesh = targetMesh;
            this.targetMaterial = targetMaterial;
            // ToList snapshots both sequences, so lazy queries passed in are evaluated once, at
            // construction.
            this.vertexGroups = vertexGroups.ToList();
            this.transforms = transforms.ToList();
            this.targetGo = targetGo;
        }

        public SkinnedMeshRenderer AssignMeshToBones()
        {
            var skinnedMeshRenderer = targetGo.TryGetComponent(out SkinnedMeshRenderer smr)
                ? smr
                : targetGo.AddComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.material = targetMaterial;
            var bones = new Transform[transforms.Count];
            var bindPoses = new Matrix4x4[transforms.Count];
            // Sized to the whole mesh; a vertex in no group keeps the default BoneWeight, with
            // every weight zero.
            var weights = new BoneWeight[targetMesh.vertices.Length];

            // MERGE LAST GROUP INTO BEFORE LAST GROUP
            vertexGroups[^2].Merge(vertexGroups[^1]);

            CalculateBindPosesAndBones(bones, bindPoses);
            CalculateWeights(weights);

            // Bone indices in these weights are positions in transforms, which match the order of
            // the bones array.
            targetMesh.boneWeights = weights;
            targetMesh.bindposes = bindPoses;

            skinnedMeshRenderer.bones = bones;
            skinnedMeshRenderer.sharedMesh = targetMesh;
            skinnedMeshRenderer.rootBone = targetGo.transform;
            // Bone4 allows four influences per vertex; the weights here use at most three.
            skinnedMeshRenderer.quality = SkinQuality.Bone4;
            skinnedMeshRenderer.sharedMesh.RecalculateNormals();
            skinnedMeshRenderer.sharedMesh.RecalculateTangents();
            skinnedMeshRenderer.sharedMesh.RecalculateBounds();
            skinnedMeshRenderer.updateWhenOffscreen = true;
            

            return (skinnedMeshRenderer);
        }

        private void CalculateWeights(BoneWeight[] weights)
        {
            int currentBoneIndex = 0;
            int vertexCounter = density;
            for (int j = 0; j < vertexGroups.Count; j++)
            {
                var verticesData = vertexGroups[j].VerticesData;
                foreach (var vertexData in verticesData)
                {
                    // A vertex gets 0.34 on its group's bone and 0.33 on each neighbour; at either
                    // end of the chain the missing neighbour's slot stays zero.
                    BoneWeight weight = new BoneWeight() { boneIndex0 = currentBoneIndex, weight0 = 0.34f };
                    if (currentBoneIndex - 1 >= 0)
                    {
                        weight.boneIndex1 = currentBoneIndex - 1;
                        weight.weight1 = 0.33f;
                    }

                    if (currentBoneIndex + 1 <= transforms.Count - 1)
                    {
                        weight.boneIndex2 = currentBoneIndex + 1;
                        weight.weight2 = 0.33f;
                    }

                    weights[vertexData.index] = weight;
                }

                // The bone advances after group j is weighted, only on non-zero multiples of
                // density. With density 3, groups 0–3 go to bone 0, 4–6 to bone 1 and 7–9 to bone
                // 2, so the first bone gets one extra group.
                if (j != 0 && j % density == 0)
                {
                    currentBoneIndex++;
                }

                vertexCounter--;
                if (vertexCounter == 0)
                {
                    vertexCounter = density;
                }
            }
        }

        private void CalculateBindPosesAndBones(Transform[] bones, Matrix4x4[] bindPoses)
        {
            for (var i = 0; i < transforms.Count; i++)
            {
                var boneTransform = transforms[i].transform;
                bones[i] = boneTransform;
                // Maps the target's local space into the bone's local space, both taken at their
                // current world placement.
                bindPoses[i] = boneTransform.worldToLocalMatrix * targetGo.transform.localToWorldMatrix;
            }
        }
    }
}
