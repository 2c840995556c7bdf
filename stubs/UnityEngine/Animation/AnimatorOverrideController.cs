// Stand-in for Unity's UnityEngine.AnimatorOverrideController (animation module): clip overrides over a controller, data only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public int overridesCount => runtimeAnimatorController?.animationClips.Length ?? 0;

        public AnimationClip this[string name]
        {
            get => m_Overrides.TryGetValue(name, out var c) ? c : runtimeAnimatorController?.animationClips.FirstOrDefault(a => a.name == name);
            set => m_Overrides[name] = value;
        }

        public AnimationClip this[AnimationClip clip]
        {
            get => this[clip.name];
            set => this[clip.name] = value;
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var c in runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, m_Overrides.TryGetValue(c.name, out var o) ? o : null));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var kv in overrides) if (kv.Key != null) m_Overrides[kv.Key.name] = kv.Value;
        }
    }
}
