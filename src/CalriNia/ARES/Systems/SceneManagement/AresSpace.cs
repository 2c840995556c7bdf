/*
 * Groups a scene's models and measurements under named child roots and is created through a
 * Zenject factory. Both lists ignore duplicate adds, and adding a model also sets the model's
 * back-reference to this space. Reset clears only the cross-section children and the measurement
 * list. Models and the other roots stay untouched. AresScene calls Reset before destroying the
 * space.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using Zenject;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresSpace : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<AresSpace>
        {
        }

        public AresScene Scene;

        public Transform ImportedObjectsRoot;
        public Transform SpaceToolsRoot;
        public Transform MeasurementsRoot;
        public Transform HandSnapshotRoot;
        public Transform CrossSectionRoot;
        public Transform AnnotationRoot;
        public Transform MultimediaRoot;

        public List<AresModel> Models => _models;

        /// <summary>
        /// True once at least one model has been added and not removed.
        /// </summary>
        public bool HasModels => _models != null && _models.Count > 0;

        public string Name => transform.name;

        private readonly List<AresModel> _models = new List<AresModel>();
        private readonly List<DistanceMeasurement> _measurements = new List<DistanceMeasurement>();

        public void UpdateName(string newName)
        {
            transform.name = newName;
        }

        public void AddModel(AresModel model)
        {
            // A repeat add is ignored, so each model appears once.
            if (!_models.Contains(model))
            {
                model.Space = this;
                _models.Add(model);
            }
        }

        public void RemoveModel(AresModel model)
        {
            // Removal leaves model.Space pointing at this space.
            if (_models.Contains(model))
            {
                _models.Remove(model);
            }
        }

        public void AddMeasurement(DistanceMeasurement measurement)
        {
            // The same measurement instance is stored only once.
            if (!_measurements.Contains(measurement))
            {
                _measurements.Add(measurement);
            }
        }

        public void Reset()
        {
            if (CrossSectionRoot != null)
            {
                DestroyChildren(CrossSectionRoot);
            }

            // Only the list is cleared; measurement objects under MeasurementsRoot are not
            // destroyed here.
            _measurements.Clear();
        }

        private void DestroyChildren(Transform go)
        {
            // Children are copied out first because DestroyImmediate detaches each child at once.
            // Deleting while indexing the live child list would shift later indices and skip every
            // other child.
            List<Transform> kids = new List<Transform>();

            for (int i = 0; i < go.childCount; i++)
            {
                Transform kid = go.GetChild(i);
                kids.Add(kid);
            }

            for (int i = 0; i < kids.Count; i++)
            {
                Transform kid = kids[i];
                kids[i] = null;
                DestroyImmediate(kid.gameObject);
            }
        }
    }
}
