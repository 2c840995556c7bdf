/*
 * Pairs a selection tool configuration with the camera to use when requesting that tool; both
 * fields are public and mutable.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public struct GetSelectionToolArgs
    {
        public BaseSelectionToolConfiguration ToolConfiguration;
        public Camera Camera;

        public GetSelectionToolArgs(BaseSelectionToolConfiguration toolConfiguration, Camera camera)
        {
            ToolConfiguration = toolConfiguration;
            Camera = camera;
        }
    }
}
