// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.BaseMixedRealityProfile: base of the toolkit's configuration assets.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public abstract class BaseMixedRealityProfile : ScriptableObject
    {
        [SerializeField]
        private bool isCustomProfile = true;

        public bool IsCustomProfile => isCustomProfile;
    }
}
