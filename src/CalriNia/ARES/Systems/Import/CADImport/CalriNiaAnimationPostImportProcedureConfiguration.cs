using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport
{
    /// <summary>
    /// Configuration
    ///     that defines properties and values for procedures concerning the setup of animations after import.
    /// </summary>
    [CreateAssetMenu
    (
        menuName = @"CalriNia/Services/CAD Import Service/Animation Post Import Procedure",
        fileName = "CalriNiaAnimationPostImportProcedureConfiguration",
        order = 14
    )]
    public class
        CalriNiaAnimationPostImportProcedureConfiguration : CalriNiaPostImportProcedureConfiguration
    {
        /// <summary>
        /// All three values are set on the asset in the Inspector; this class only exposes them
        /// read-only.
        /// </summary>
        [SerializeField] private RuntimeAnimatorController _animatorController;
        [SerializeField] private AnimatorOverrideController _animatorOverrideController;
        /// <summary>
        /// Defaults to true, so new configuration assets use the legacy Animation component unless
        /// changed.
        /// </summary>
        [SerializeField] private bool _useLegacyAnimations = true;

        /// <summary>
        /// Use a <see cref="RuntimeAnimatorController"/> to animate the imported models.
        /// </summary>
        public RuntimeAnimatorController AnimatorController => _animatorController;

        /// <summary>
        /// If set, we override the imported clips via the configured <see cref="AnimatorController"/>,
        /// by mapping (in order of appearance) the <see cref="MonoBehaviour"/>'s clips to
        /// the configured ones that are named "Default State*" and "New State*".
        /// </summary>
        /// <remarks>
        /// There are always two clips that are not mapped, in order to conveniently mark the start of a playback cycle
        /// and to show a"finished" pose at the end of the cycle. Reason: If the <see cref="MonoBehaviour"/>'s
        /// clips are not divided in such a selective fashion and two clips are played one after another
        /// using the callable methods in <see cref="CalriNiaAnimatorComponent"/>,
        /// a significant delay occurs between the clips.
        /// </remarks>
        public AnimatorOverrideController AnimatorOverrideController => _animatorOverrideController;

        /// <summary>
        /// Whether to use Unity's legacy-Animation component after import.
        /// </summary>
        public bool UseLegacyAnimations => _useLegacyAnimations;
    }
}
