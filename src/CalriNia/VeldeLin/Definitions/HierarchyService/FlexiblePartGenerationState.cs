/*
 * Nine distinct values, 0 to 8; every member after UnsupportedCAD is an alias. For example, DONE
 * and Generated both equal Flexible (2), and NONE equals NotFlexible (0).
 */
using System;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    [Serializable]
    public enum FlexiblePartGenerationState
    {
        NotFlexible,
        Generating,
        Flexible,
        Resetting,
        NotApplicable,
        NotSupported,
        NonUniformScale,
        UnsupportedModel,
        UnsupportedCAD,
        NotGenerated = NotFlexible,
        InProgress = Generating,
        Generated = Flexible,
        ResetInProgress = Resetting,
        DONE = Flexible,
        NONE = NotFlexible,
    }
}
