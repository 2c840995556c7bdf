/*
 * Looks up VisionLib runtime parameter objects in the loaded scene by name and pushes tracking
 * values into them. RuntimeParameterManager.Initialize must run first. It indexes every
 * RuntimeParameter it finds by parameterName and caches one reference per name taken from the
 * RuntimeParameters constants, which also supply the field-of-view values. Most Apply methods
 * convert their value to an invariant-culture string and hand it to the cached object. A name with
 * no matching object leaves its field null; most Apply calls then skip it silently, while the
 * debug-image and field-of-view calls log a warning.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using UnityEngine;
using Visometry.VisionLib.SDK.Core;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class RuntimeParameterManager
    {
        /// <summary>
        /// Each cached parameter is null until Initialize runs. It stays null when no scene object
        /// carries the matching name.
        /// </summary>
        private RuntimeParameter _showLineModelParam;
        private RuntimeParameter _keyFrameDistanceParam;
        private RuntimeParameter _laplaceThresholdParam;
        private RuntimeParameter _normalThresholdParam;
        private RuntimeParameter _lineGradientThresholdParam;
        private RuntimeParameter _lineSearchLengthInitRelativeParam;
        private RuntimeParameter _lineSearchLengthTrackingRelativeParam;
        private RuntimeParameter _minInlierRatioInitParam;
        private RuntimeParameter _minInlierRatioTrackingParam;
        private RuntimeParameter _fieldOfViewParam;
        private RuntimeParameter _debugImageParam;

        /// <summary>
        /// Keyed by parameterName and replaced as a whole on every Initialize, so objects created
        /// later are only seen after calling it again.
        /// </summary>
        private Dictionary<string, RuntimeParameter> _runtimeParameters = new Dictionary<string, RuntimeParameter>();
        
        public void Initialize()
        {
            // FindObjectsOfType returns only active objects, so a RuntimeParameter on an inactive
            // GameObject is not found and its field stays null.
            var parameters = Object.FindObjectsOfType<RuntimeParameter>();
            // If two objects share a parameterName, ToDictionary throws an ArgumentException and
            // Initialize ends here, leaving the cached fields as they were.
            _runtimeParameters = parameters.ToDictionary(rtParam => rtParam.parameterName, rtParam => rtParam);
            
            _showLineModelParam = FindRuntimeParameter(RuntimeParameters.SHOW_LINE_MODELS_PARAM);
            _keyFrameDistanceParam = FindRuntimeParameter(RuntimeParameters.KEY_FRAME_DISTANCE_PARAM);
            _laplaceThresholdParam = FindRuntimeParameter(RuntimeParameters.LAPLACE_THRESHOLD_PARAM);
            _normalThresholdParam = FindRuntimeParameter(RuntimeParameters.NORMAL_THRESHOLD_PARAM);
            _lineGradientThresholdParam = FindRuntimeParameter(RuntimeParameters.LINE_GRADIENT_THRESHOLD_PARAM);
            _lineSearchLengthInitRelativeParam = FindRuntimeParameter(RuntimeParameters.LINE_SEARCH_LENGTH_INIT_RELATIVE_PARAM);
            _lineSearchLengthTrackingRelativeParam = FindRuntimeParameter(RuntimeParameters.LINE_SEARCH_LENGTH_TRACKING_RELATIVE_PARAM);
            _minInlierRatioInitParam = FindRuntimeParameter(RuntimeParameters.MIN_INLIER_RATIO_INIT_PARAM);
            _minInlierRatioTrackingParam = FindRuntimeParameter(RuntimeParameters.MIN_INLIER_RATIO_TRACKING_PARAM);
            _fieldOfViewParam = FindRuntimeParameter(RuntimeParameters.FIELD_OF_VIEW_PARAM);
            _debugImageParam = FindRuntimeParameter(RuntimeParameters.DEBUG_IMAGE_PARAM);
        }
        
        /// <summary>
        /// bool.ToString with a format provider yields "True" or "False".
        /// </summary>
        public void ApplyShowLineModelParam(bool showLineModel) =>
            UpdateRuntimeParameter(_showLineModelParam, showLineModel.ToString(CultureInfo.InvariantCulture));
        
        /// <summary>
        /// Sets only the three basic values, in this order: Laplace threshold, normal threshold,
        /// key frame distance. Line gradient and line search lengths need their own calls.
        /// </summary>
        public void ApplyTrackingParameters(TrackingParameters pars)
        {
            ApplyLaplaceThresholdParam(pars.LaplaceThreshold);
            ApplyNormalThresholdParam(pars.NormalThreshold);
            ApplyKeyFrameDistanceParam(pars.KeyFrameDistance);
        }
        
        /// <summary>
        /// Pushes both inlier ratios, the init ratio first and then the tracking ratio.
        /// </summary>
        public void ApplyTrackingSensitiveParameters(TrackingSensitiveParameters pars)
        {
            ApplyMinInlierRatioInitParam(pars.MinInlierRatioInit);
            ApplyMinInlierRatioTrackingParam(pars.MinInlierRatioTracking);
        }

        /// <summary>
        /// Unlike the string-based setters, this passes the bool straight to SetValue. It logs a
        /// warning when the object is missing or destroyed, since Unity's bool conversion is false
        /// for both.
        /// </summary>
        public void ApplyShowDebugImageParam(bool showDebugImage)
        {
            if (!_debugImageParam)
            {
                Debug.LogWarning($"Runtime parameter - show debug - image not available");
                return;
            }
            _debugImageParam.SetValue(showDebugImage);
        }

        public void ApplyFieldOfViewParam(CameraFieldOfView fov)
        {
            if (!_fieldOfViewParam)
            {
                Debug.LogWarning($"Runtime parameter field of view not available");
                return;
            }

            // None leaves the parameter at its current value. This check comes after the existence
            // check, so a missing parameter still warns even for None.
            if (fov == CameraFieldOfView.None)
                return;

            // Any value other than Narrow and Wide also falls through without changing the
            // parameter.
            switch (fov)
            {
                case CameraFieldOfView.Narrow:
                    _fieldOfViewParam.SetValue(RuntimeParameters.FIELD_OF_VIEW_PARAM_VALUE_NARROW);
                    break;
                case CameraFieldOfView.Wide:
                    _fieldOfViewParam.SetValue(RuntimeParameters.FIELD_OF_VIEW_PARAM_VALUE_WIDE);
                    break;
            }
        }

        public void ApplyKeyFrameDistanceParam(int keyFrameDistance) =>
            UpdateRuntimeParameter(_keyFrameDistanceParam, keyFrameDistance.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Invariant culture keeps the decimal point fixed: 0.25f becomes "0.25" even on a device
        /// whose culture writes "0,25".
        /// </summary>
        public void ApplyLaplaceThresholdParam(float laplaceThreshold) =>
            UpdateRuntimeParameter(_laplaceThresholdParam, laplaceThreshold.ToString(CultureInfo.InvariantCulture));

        public void ApplyNormalThresholdParam(float normalThreshold) =>
            UpdateRuntimeParameter(_normalThresholdParam, normalThreshold.ToString(CultureInfo.InvariantCulture));

        public void ApplyLineGradientThresholdParam(float lineGradientThreshold) =>
            UpdateRuntimeParameter(_lineGradientThresholdParam, lineGradientThreshold.ToString(CultureInfo.InvariantCulture));

        public void ApplyLineSearchLengthInitRelativeParam(float lineSearchLengthInitRelative) =>
            UpdateRuntimeParameter(_lineSearchLengthInitRelativeParam, lineSearchLengthInitRelative.ToString(CultureInfo.InvariantCulture));

        public void ApplyLineSearchLengthTrackingRelativeParam(float lineSearchLengthTrackingRel) =>
            UpdateRuntimeParameter(_lineSearchLengthTrackingRelativeParam, lineSearchLengthTrackingRel.ToString(CultureInfo.InvariantCulture));

        public void ApplyMinInlierRatioInitParam(float minInlierRatioInit) =>
            UpdateRuntimeParameter(_minInlierRatioInitParam, minInlierRatioInit.ToString(CultureInfo.InvariantCulture));

        public void ApplyMinInlierRatioTrackingParam(float minInlierRatioTracking) =>
            UpdateRuntimeParameter(_minInlierRatioTrackingParam, minInlierRatioTracking.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Single sink for the string-based setters. A null or destroyed parameter (Unity's == null
        /// covers both) or an empty string makes the call do nothing, with no log.
        /// </summary>
        private void UpdateRuntimeParameter(RuntimeParameter param, string value)
        {
            if (param == null || string.IsNullOrEmpty(value))
                return;

            param.SetValue(value);
        }

        /// <summary>
        /// Returns null rather than throwing when the name is absent. This is how missing scene
        /// objects end up as null fields.
        /// </summary>
        private RuntimeParameter FindRuntimeParameter(string parameterName)
        {
            _runtimeParameters.TryGetValue(parameterName, out var runtimeParameter);
            return runtimeParameter;
        }
    }

    /// <summary>
    /// The name strings must match the scene objects' parameterName exactly, because lookup uses
    /// the dictionary's default ordinal, case-sensitive comparison.
    /// </summary>
    public class RuntimeParameters
    {
        // Model parameters
        // Bool - visualize the line model inside the game on runtime
        public const string SHOW_LINE_MODELS_PARAM = "showLineModel";
        // string - define the visible field of view (see manual for valid values)
        public const string FIELD_OF_VIEW_PARAM = "fieldOfView";
        /// <summary>
        /// The two strings ApplyFieldOfViewParam writes for Narrow and Wide.
        /// </summary>
        public const string FIELD_OF_VIEW_PARAM_VALUE_NARROW = "narrow";
        public const string FIELD_OF_VIEW_PARAM_VALUE_WIDE = "wide";
        // Integer - sets the distance in frames of the key frames
        public const string KEY_FRAME_DISTANCE_PARAM = "keyFrameDistance";
        // Float - threshold for laplace filtered pixels to be processed
        public const string LAPLACE_THRESHOLD_PARAM = "laplaceThreshold";
        // Float - threshold for pixel with normal orientation to be processed
        public const string NORMAL_THRESHOLD_PARAM = "normalThreshold";
        // Float - criteria for accepting pixel gradient measurements. Larger values make tracking less accurate but also more robust
        public const string LINE_GRADIENT_THRESHOLD_PARAM = "lineGradientThreshold";
        // Float - size of search lines relative to object size in pixel for initializtion
        public const string LINE_SEARCH_LENGTH_INIT_RELATIVE_PARAM = "lineSearchLengthInitRelative";
        // Float - size of search lines relative to object size in pixel for tracking
        public const string LINE_SEARCH_LENGTH_TRACKING_RELATIVE_PARAM = "lineSearchLengthTrackingRelative";
        // Float - necessary ratio of tracked features to all features for successful initialization
        public const string MIN_INLIER_RATIO_INIT_PARAM = "minInlierRatioInit";
        // Float - necessary ratio of tracked features to all features for successful tracking
        public const string MIN_INLIER_RATIO_TRACKING_PARAM = "minInlierRatioTracking";

        // Debugging parameters
        // Bool - enables image processing visualization e.g. the laplace filtered image
        public const string DEBUG_IMAGE_PARAM = "imageSource.enabled";
        // String - path for writing detected edges and laplace filtered image
        public const string EDGE_DETECTION_IMAGE_PATH_PARAM = "writeDebugPath";
        // String - path for caching feature data to filesystem
        public const string CACHE_DATA_PATH_PARAM = "cacheDir";
        // On - enables additional debugging
        public const string WRITE_DEBUG_PARAM = "writeDebug";
    }
}
