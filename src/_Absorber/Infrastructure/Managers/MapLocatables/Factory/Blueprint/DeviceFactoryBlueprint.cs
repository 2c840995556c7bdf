/*
 * Blueprint asset for devices that adds an identification name and a list of message handler
 * prefabs to the base blueprint, and can be created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint
{
    [CreateAssetMenu(fileName = "DeviceFactoryBlueprint", menuName = "ScriptableObjects/Factory/DeviceBlueprint",
        order = 1)]
    public class DeviceFactoryBlueprint : MapLocatableFactoryBlueprint
    {
        public string deviceIdentificationName = string.Empty;
        /// <summary>
        /// FormerlySerializedAs lets assets saved under the capitalised field name still load into
        /// this field.
        /// </summary>
        [FormerlySerializedAs("MessageHandlerPrefabs")] public List<GameObject> messageHandlerPrefabs = new();
    }
}
