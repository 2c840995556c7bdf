/*
 * A scrollable list row that shows one measurement. Assigning Value casts it to
 * DistanceMeasurement and refreshes the row. UpdateItem shows exactly one of three info panels,
 * chosen by the measurement's runtime type. It reads the unit system through the action container,
 * so ListItemActionContainer must be set before a non-null value is assigned. The row's delete
 * action calls back through that container with the current measurement, and enabling or disabling
 * the row switches its listed behaviours and game objects together.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using CalriNia.VeldeLin.Core.GUI;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementListItem : CalriNiaGUIElement, IListItem
    {
        public object Value
        {
            get => _value;
            set => SetValue(value);
        }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _actions;
            // A direct cast, so assigning any other container type throws InvalidCastException.
            set => _actions = (MeasurementListItemActionContainer)value;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIsEnabled(value);
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetIsEmpty(value);
        }
        GameObject IListItem.gameObject => base.gameObject;
        /// <summary>
        /// Requires the row's transform to be a RectTransform; otherwise the cast yields null and
        /// reading sizeDelta throws.
        /// </summary>
        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsDestroyed { get; private set; }
        public bool IsMergeButtonActive { get; set; }

        private DistanceMeasurement _value;
        [SerializeField]
        private List<MonoBehaviour> _enableBehavioursReferences = new List<MonoBehaviour>();
        [SerializeField]
        private List<GameObject> _enableGameObjectReferences = new List<GameObject>();
        private MeasurementListItemActionContainer _actions;
        private bool _isEnabled;
        private bool _isEmpty;
        [SerializeField]
        private Transform _background;
        [SerializeField]
        private TMP_Text _measurementName;
        [SerializeField]
        private MeasurementListItemDistanceInfo _distanceInfo;
        [SerializeField]
        private MeasurementListItemAngleInfo _angleInfo;
        [SerializeField]
        private MeasurementListItemAngleDistanceInfo _angleDistanceInfo;
        [SerializeField]
        private Transform _deleteButton;
        [SerializeField]
        private CalriNiaAction _onMeasurementDeleted;

        private void Awake()
        {
            // Unity's object truth test treats an unassigned or destroyed action as false, so the
            // row works without a delete action.
            if (_onMeasurementDeleted)
            {
                _onMeasurementDeleted.SetAction(OnMeasurementDelete);
            }
        }
        public void UpdateItem()
        {
            // A null value leaves whatever texts were shown before.
            if (_value == null)
                return;

            if (_measurementName)
            {
                _measurementName.text = _value.Name;
            }

            // Cases match top to bottom and the first match wins. Any measurement that matches
            // neither angle type falls through to the plain distance panel.
            switch (_value)
            {
                case AngleDistanceMeasurement angleDistanceMeasurement:

                    _distanceInfo.gameObject.SetActive(false);
                    _angleInfo.gameObject.SetActive(false);
                    _angleDistanceInfo.gameObject.SetActive(true);
                    _angleDistanceInfo.SetValues(angleDistanceMeasurement, _actions.GetCurrentUnitsSystem.Invoke());
                    break;
                case AngleMeasurement angleMeasurement:

                    _distanceInfo.gameObject.SetActive(false);
                    _angleInfo.gameObject.SetActive(true);
                    _angleDistanceInfo.gameObject.SetActive(false);
                    _angleInfo.SetValues(angleMeasurement, _actions.GetCurrentUnitsSystem.Invoke());
                    break;

                default:
                    _distanceInfo.gameObject.SetActive(true);
                    _angleInfo.gameObject.SetActive(false);
                    _angleDistanceInfo.gameObject.SetActive(false);
                    _distanceInfo.SetValues(_value, _actions.GetCurrentUnitsSystem.Invoke());
                    break;
            }
        }

        private void SetValue(object value)
        {
            // A null value passes the cast and then makes UpdateItem return early; a
            // non-DistanceMeasurement value throws.
            _value = (DistanceMeasurement)value;
            UpdateItem();
        }

        private void OnMeasurementDelete()
        {
            // Does nothing if the owner left DeleteMeasurement unset.
            _actions.DeleteMeasurement?.Invoke(_value);
        }

        private void SetIsEmpty(bool value)
        {
            _isEmpty = value;
        }

        private void SetIsEnabled(bool value)
        {
            _isEnabled = value;
            if (_onMeasurementDeleted)
            {
                // Keeps the delete action's interactable state in step with the row.
                _onMeasurementDeleted.SetEnabledState(value);
            }

            // Disable/Enable components
            foreach (var component in _enableBehavioursReferences)
            {
                component.enabled = _isEnabled;
            }

            // Disable/Enable game objects
            foreach (var gameObject in _enableGameObjectReferences)
            {
                gameObject.SetActive(_isEnabled);
            }
        }

        public void Destroy()
        {
            // Set before Unity's destroy, which takes effect only at the end of the frame, so
            // callers can tell within the same frame that the row is gone.
            IsDestroyed = true;
            Destroy(gameObject);
        }

        public void RefreshScale()
        {
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
