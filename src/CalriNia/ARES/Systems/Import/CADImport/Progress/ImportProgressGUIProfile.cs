/*
 * Asset holding the loader prefab, the cube scale and the spawn distance used for import progress.
 * It also holds a serialized list mapping creation states to localized strings. That list is
 * turned into a dictionary on first access and reused afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    [CreateAssetMenu(
        menuName = "CalriNia/ARES/Systems/CAD Import/Import Progress Handler GUI Profile",
        fileName = "ImportProgressGUIProfile.asset", order = 3)]
    public class ImportProgressGUIProfile : VeldeLin.Core.GUI.BaseCalnoDexGUIProfile
    {
        public ARESObjectLoader Loader;
        public float CubeScale => _cubeScale;
        public float Distance => _distance;

        public Dictionary<CreationStates, LocalizedString> StandardIDs => GetStandardIDs();

        [System.Serializable]
        internal class LocalizedStates
        {
            public CreationStates State;
            public LocalizedString LocalizedString;
        }

        [SerializeField]
        private List<LocalizedStates> _localizedStates = new List<LocalizedStates>();
        private Dictionary<CreationStates, LocalizedString> _standardIDs = new Dictionary<CreationStates, LocalizedString>();

        [SerializeField]
        private float _cubeScale = 0.1f;

        [SerializeField]
        private float _distance = 1;

        private Dictionary<CreationStates, LocalizedString> GetStandardIDs()
        {
            // The dictionary is rebuilt while it is empty, so an empty serialized list is
            // rescanned on every access. A state listed twice makes Add throw ArgumentException.
            if (_standardIDs == null || _standardIDs.Count == 0)
            {
                _standardIDs = new Dictionary<CreationStates, LocalizedString>();
                foreach (var localizedState in _localizedStates)
                    _standardIDs.Add(localizedState.State, localizedState.LocalizedString);
            }
            return _standardIDs;
        }
        public LocalizedString GetStandardLocaID(CreationStates state)
        {
            // A state absent from the serialized list throws KeyNotFoundException.
            return StandardIDs[state];
        }
    }
}
