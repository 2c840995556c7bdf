/*
 * Builds a chain of PhysicsPart spheres along a sequence of vertex groups, links each sphere to
 * the previous one through its joint, fixes both ends, and removes the first sphere's joint.
 * GenerateParts must run first, because every other member iterates spawnedParts. The spacing is
 * chosen so the number of parts stays within about MaxCountOfParts. After generation, the joint
 * limits, the mass spread across parts and the drag can be adjusted, and Clear destroys the whole
 * chain.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    public class WirePhysics : MonoBehaviour
    {
        [SerializeField] private List<PhysicsPart> spawnedParts;

        private int currentDensity;
        
        /// <summary>
        /// The total mass is multiplied by this before it is split across parts.
        /// </summary>
        private const int MassFactor = 10;
        private const int MaxCountOfParts = 200;

        public int CurrentDensity => currentDensity;
        public List<PhysicsPart> SpawnedParts => spawnedParts;

        public void GenerateParts(float diameter, IEnumerable<VertexGroup> vertexGroups, PhysicsPart physicsPartPrefab)
        {
            // Materialised once so the groups can be indexed and counted.
            var vertexGroupList = vertexGroups.ToList();
            spawnedParts = new List<PhysicsPart>();

            var trigger = 0;
            currentDensity = 0;

            // Picks the smallest step n of at least 1 for which Count / n, using integer division,
            // is at most 200. Example: 450 groups give 450, then 225, then 150, so the step is 3.
            // An empty list gives a step of 1.
            do
            {
                currentDensity++;
            } while (vertexGroupList.Count / currentDensity > MaxCountOfParts);

            // Each pair of consecutive groups yields a candidate at its midpoint. With step 3,
            // parts spawn at i = 0, 2, 5, 8 and so on, because the counter is not reset after i =
            // 0.
            for (int i = 0; i < vertexGroupList.Count - 1; i++)
            {
                var currentVertex = vertexGroupList[i];
                var nextVertex = vertexGroupList[i + 1];

                var center = (currentVertex.Center + nextVertex.Center) / 2;

                trigger++;
                if (trigger >= currentDensity || i == 0)
                {
                    var part = Instantiate(physicsPartPrefab);
                    var partTransform = part.transform;

                    partTransform.SetParent(transform);

                    // Scales uniformly by the diameter. Centre is used as a position local to this
                    // object.
                    partTransform.localScale = Vector3.one * diameter;

                    partTransform.localPosition = center;
                    partTransform.localRotation = Quaternion.identity;

                    spawnedParts.Add(part);

                    if (i != 0)
                    {
                        trigger = 0;
                    }
                }
            }

            // Joints are set up only after every part exists.
            ApplyPhysics();
        }

        private void ApplyPhysics()
        {
            ConnectAllSpheres();

            SetFixedPoints();

            Finish();
        }

        /// <summary>
        /// Each part's joint connects to the previous part's rigidbody. The first part has no
        /// predecessor, so Finish removes its joint.
        /// </summary>
        private void ConnectAllSpheres()
        {
            for (int i = 0; i < spawnedParts.Count - 1; i++)
            {
                var part = spawnedParts[i];
                var nextPart = spawnedParts[i + 1];
                if (nextPart == null) continue;

                nextPart.SetConnectedBody(part.MainRigidbody);
            }
        }

        /// <summary>
        /// Needs at least one spawned part, because First and Last throw on an empty list.
        /// </summary>
        private void SetFixedPoints()
        {
            spawnedParts.First().SetFixed(true);
            spawnedParts.Last().SetFixed(true);
        }
        
        /// <summary>
        /// A zero limit with zero bounciness locks the swing and twist axes. The same limit struct
        /// is assigned to all four.
        /// </summary>
        public void MakeLessElastic()
        {
            var angularYLimit = new SoftJointLimit
            {
                limit = 0,
                bounciness = 0,
                contactDistance = 0
            };
            
            foreach (var part in spawnedParts)
            {
                if (part.ConfigurableJoint == null) continue;
                part.ConfigurableJoint.angularYLimit = angularYLimit;
                part.ConfigurableJoint.angularZLimit = angularYLimit;
                part.ConfigurableJoint.highAngularXLimit = angularYLimit;
                part.ConfigurableJoint.lowAngularXLimit = angularYLimit;
            }
        }
        
        /// <summary>
        /// Allows 45 degrees of swing. The lower twist limit is negative because it is the bottom
        /// of the twist range.
        /// </summary>
        public void MakeMoreElastic()
        {
            var flexibleY = new SoftJointLimit
            {
                limit = 45,
                bounciness = 0.1f,
                contactDistance = 0
            };

            var flexibleX = new SoftJointLimit
            {
                limit = -45,
                bounciness = 0.1f,
                contactDistance = 0
            };

            foreach (var part in spawnedParts)
            {
                // Parts that return no joint are skipped.
                if (part.ConfigurableJoint == null) continue;

                part.ConfigurableJoint.angularYLimit = flexibleY;
                part.ConfigurableJoint.angularZLimit = flexibleY;
                part.ConfigurableJoint.highAngularXLimit = flexibleY;
                part.ConfigurableJoint.lowAngularXLimit = flexibleX;
            }
        }

        /// <summary>
        /// Example: a full mass of 2 becomes 20, which spread across 40 parts gives 0.5 each.
        /// </summary>
        public void SetRigidbodyMass(float fullMass)
        {
            fullMass *= MassFactor;
            float massInOnePart = fullMass / spawnedParts.Count;
            foreach (var part in spawnedParts)
            {
                part.MainRigidbody.mass = massInOnePart;
            }
        }

        public void SetDrag(float dragValue)
        {
            foreach (var part in spawnedParts)
            {
                part.MainRigidbody.drag = dragValue;
                part.MainRigidbody.angularDrag = dragValue;
            }
        }

        /// <summary>
        /// DestroyImmediate removes the parts at once, which also works in edit mode. The list is
        /// then emptied and the method yields once before completing.
        /// </summary>
        public async Task Clear()
        {

            if (spawnedParts == null) return;

            foreach (var part in spawnedParts)
            {
                DestroyImmediate(part.gameObject);
            }

            spawnedParts.Clear();

            await Task.Yield();
        }

        /// <summary>
        /// Removes the first part's joint, which has no predecessor to connect to. Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        private void Finish()
        {
            Destroy(spawnedParts[0].ConfigurableJoint);
        }
    }
}
