/*
 * Converts the transforms of detached hand menus into values relative to the app world transform.
 * It then writes the resulting menu list into both the active scene and the serialization data,
 * and raises a scene-changed notification. Both private properties read through the injected
 * mediator on every access, so the list that gets updated is the mediator's own list.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MenuExporter
    {
        [Inject] private SceneManagementMediator _sceneMediator;
        private List<MenuData> _detachedMenus => _sceneMediator.HandMenubarMediator.DetachedMenus;
        private SerializationDataManager _serializationData => _sceneMediator.SceneObjectRegistry.SerializationData;

        public void ExportDetachedMenus()
        {
            // Returns without touching scene data or raising the changed event when the mediator
            // reports no detached menus or its list is empty.
            if (!_sceneMediator.HasDetachedMenus)
            {
                return;
            }
            var allOpenMenus = _detachedMenus;
            if (allOpenMenus.Count == 0)
            {
                return;
            }

            UpdateTransforms(allOpenMenus);
            _sceneMediator.SceneObjectRegistry.ActiveScene.UpdateMenus(allOpenMenus);
            _serializationData.UpdateMenus(allOpenMenus);

            _sceneMediator.OnSceneItemChanged();
        }

        private void UpdateTransforms(List<MenuData> allOpenMenus)
        {
            Transform appTransform = _sceneMediator.AppWorldTransform;
            Vector3 appPosition = appTransform.position;
            Quaternion appRotation = appTransform.rotation;

            foreach (MenuData menu in allOpenMenus)
            {
                TransformInfo transformInfo = new TransformInfo(menu.Menu.transform);
                Vector3 localPositionRelative = appTransform.InverseTransformPoint(transformInfo.LocalPosition);

                // Position uses the app transform's full inverse, but rotation subtracts Euler
                // angles per axis: a menu at yaw 90 under an app at yaw 30 is stored with yaw 60.
                Vector3 localRotation = transformInfo.LocalRotation.eulerAngles - appRotation.eulerAngles;
                transformInfo.LocalPosition = localPositionRelative;
                transformInfo.LocalRotation = Quaternion.Euler(localRotation);

                menu.Transform = transformInfo;
            }
        }
    }
}
