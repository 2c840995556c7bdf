/*
 * Holds serialized transform info for a space root and its five sub-roots. SetSpaceRootsTransform
 * copies the live transforms of an AresSpace into the SpaceRootsTransformData held by the given
 * scene item, not into this instance. Every field of that target must already be set, since each
 * one is written through SetTransformOnly.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SpaceRootsTransformData
    {
        public TransformInfo SpaceRoot;
        public TransformInfo SpaceToolsRoot;
        public TransformInfo SpaceObjectsRoot;
        public TransformInfo AnnotationRoot;
        public TransformInfo HandCaptureRoot;
        public TransformInfo MeasurementRoot;

        public void SetSpaceRootsTransform(AresSpace aresSpace, AresSceneItem sceneItem)
        {
            SpaceRootsTransformData data = sceneItem.SpaceRootsTransformData;
            data.SpaceRoot.SetTransformOnly(aresSpace.transform);
            data.SpaceObjectsRoot.SetTransformOnly(aresSpace.ImportedObjectsRoot);
            data.SpaceToolsRoot.SetTransformOnly(aresSpace.SpaceToolsRoot);
            data.AnnotationRoot.SetTransformOnly(aresSpace.AnnotationRoot);
            data.MeasurementRoot.SetTransformOnly(aresSpace.MeasurementsRoot);

            data.HandCaptureRoot.SetTransformOnly(aresSpace.HandSnapshotRoot);
        }
    }
}
