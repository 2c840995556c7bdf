/*
 * Bundles three serializable values that bear on tool tip visibility: training mode, difficulty
 * and order visibility. The constructor only copies its arguments into the public fields.
 */
using System;
using CalriNia.Assembly.Core.Definitions;

namespace CalriNia.Assembly.ToolTips.Definitions
{
    [Serializable]
    public class ToolTipVisibilityAffectors
    {
        public bool IsTrainingMode;
        public TrainingDifficulty Difficulty;
        public bool ShowOrderVisibility;

        public ToolTipVisibilityAffectors(
            bool isTrainingMode,
            TrainingDifficulty difficulty,
            bool showOrderVisibility
            )
        {
            IsTrainingMode = isTrainingMode;
            Difficulty = difficulty;
            ShowOrderVisibility = showOrderVisibility;
        }
    }
}
