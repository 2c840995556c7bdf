using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Manipulation;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The flexible parts' Resources (no art): "WirePrefab", the wire FlexiblePartsManager instantiates for a generated flexible
    /// part (its cloner and physics come with it), and "PhysicPart", the jointed, grabbable body the wire spawns along its bones.
    /// </summary>
    public static class FlexiblePartsResources
    {
        public static void Register()
        {
            var wire = Engine.CreatePrefab("WirePrefab");
            wire.AddComponent<Wire>();
            Resources.Register("WirePrefab", wire);

            var part = Engine.CreatePrefab("PhysicPart");
            part.AddComponent<SphereCollider>();
            var physics = part.AddComponent<PhysicsPart>();
            SerializedData.Set(physics, "mainRigidbody", part.GetComponent<Rigidbody>());
            SerializedData.Set(physics, "configurableJoint", part.AddComponent<ConfigurableJoint>());
            SerializedData.Set(physics, "objectManipulator", part.AddComponent<ObjectManipulatorWithVelocityMultiplier>());
            Resources.Register("PhysicPart", physics);
        }
    }
}
