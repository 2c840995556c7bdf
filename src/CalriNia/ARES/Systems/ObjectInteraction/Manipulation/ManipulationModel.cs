namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CalriNia.ARES.Systems.ObjectInteraction;
    using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
    using System = CalriNia.VeldeLin.Utilities.FloatUtilities.FloatUtilities.System;

    using UnityEngine.Animations;

    /// <summary>
    /// The current state of the manipulation panel.
    /// </summary>
    [Serializable]
    public class ManipulationModel
    {
        /// <summary>
        /// Backing store for <see cref="Widgets"/>.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<ManipulationObjectInformation, BaseManipulationWidget> _widgets =
            new Dictionary<ManipulationObjectInformation, BaseManipulationWidget>();

        /// <summary>
        /// If widget is enabled.
        /// </summary>
        public bool HasWidgetsEnabled = true;

        /// <summary>
        /// The set of objects to manipulate on the next job evaluation.
        /// </summary>
        public readonly List<ManipulationObjectInformation> ObjectsToManipulate = new List<ManipulationObjectInformation>();
        public readonly List<ManipulationObjectInformation> LockedObjectsToManipulate = new List<ManipulationObjectInformation>();

        /// <summary>
        /// If the manipulation bounding box is active.
        /// </summary>
        public bool IsBoundingActive = true;

        /// <summary>
        /// Services available for the panel.
        /// </summary>
        [NonSerialized]
        public ManipulationPanelServices Services;

        /// <summary>
        /// The system of units.
        /// </summary>
        public System UnitsSystem;

        /// <summary>
        /// Gets a copy of the registered widgets.
        /// </summary>
        public List<BaseManipulationWidget> Widgets => _widgets.Values.ToList();
        /// <summary>
        /// Gets the number of widgets registered.
        /// </summary>
        public int WidgetCount => _widgets.Count;

        /// <summary>
        /// The type of widget shown.
        /// </summary>
        public BaseManipulationWidget Widget;
        /// <summary>
        /// The set of panel preferences.
        /// </summary>
        public BaseManipulationToolConfiguration ToolConfiguration;

        /// <summary>
        /// The index of the selected manipulation tool tab.
        /// </summary>
        public int ManipulationToolTabIndex;

        /// <summary>
        /// The axes to lock during manipulation.
        /// </summary>
        public LockAxes LockAxes;

        /// <summary>
        /// The manipulation behavior for multiple targets.
        /// </summary>
        public MultipleObjectBehaviorType MultipleObjectBehaviorType;

        /// <summary>
        /// The coordinate space of the manipulate object.
        /// </summary>
        public ReferenceSpace ReferenceSpace;

        /// <summary>
        /// The type of bounds for the manipulate object.
        /// </summary>
        public BoundsType BoundsType;

        /// <summary>
        /// Reference position for manipulations.
        /// </summary>
        public ReferencePosition ReferencePosition;

        /// <summary>
        /// Configuration for constraints applied to the manipulation.
        /// </summary>
        public BaseManipulationConstraintConfiguration ManipulationConstraintConfig;

        /// <summary>
        /// Snapping mode of the snapping constraint move collider.
        /// </summary>
        public SnappingMode SnappingMode;

        /// <summary>
        /// Reference for the snapping constraint move collider to snap objects.
        /// </summary>
        public SnappingReference SnappingReference;

        /// <summary>
        /// The move step value for non pourable objects.
        /// </summary>
        public float MoveStep;

        /// <summary>
        /// The rotate step value for non pourable objects.
        /// </summary>
        public float RotationStep;

        /// <summary>
        /// The scale step value for non pourable objects.
        /// </summary>
        public float ScaleStep;

        /// <summary>
        /// Rotation settings to apply to the object while placing it in TapToPlace mode.
        /// </summary>
        public TapToPlaceRotation TapToPlaceRotation;

        public float FixedMoveStep;
        public float FixedRotateStep;
        public float FixedScaleStep;

        public float ApplyScale;
        public Axis FixedMoveAxis;
        public Axis FixedRotateAxis;

        /// <summary>
        /// Converts the model into a set of arguments for manipulation.
        /// </summary>
        /// <param name="parameters">Model to convert.</param>
        public static implicit operator ManipulationArgs(ManipulationModel parameters)
        {
            ConstraintArgs constraintArgs;

            // The match is on the exact configured type, so a subclass of one of these constraints
            // falls through to the exception. ManipulationConstraintConfig must be set before the
            // conversion runs, or reading Type fails.
            if (parameters.ManipulationConstraintConfig.Type == typeof(FreeConstraint))
            {
                constraintArgs = new FreeConstraintArgs();
            }
            else if (parameters.ManipulationConstraintConfig.Type == typeof(StepwiseConstraint))
            {
                // The three step values are read only for the stepwise constraint. In free or
                // snapping mode they do not affect the arguments.
                constraintArgs = new StepwiseConstraintArgs(parameters.MoveStep, parameters.RotationStep, parameters.ScaleStep);
            }
            else if (parameters.ManipulationConstraintConfig.Type == typeof(SnappingConstraint))
            {
                // The snapping mode and reference are read only when the snapping constraint is
                // configured.
                constraintArgs = new SnappingConstraintArgs(parameters.SnappingMode, parameters.SnappingReference);
            }
            else
            {
                // The parameter name reported here is "ManipulationConstraintConfig", not
                // "parameters", because nameof keeps only the last member name.
                throw new ArgumentException("Unknown type", nameof(parameters.ManipulationConstraintConfig));
            }

            // The same ObjectsToManipulate list instance is handed over here, not a snapshot taken
            // by this method. Changing the list later may therefore still be visible through these
            // arguments.
            return new ManipulationArgs(parameters.Widget, parameters.ObjectsToManipulate, parameters.MultipleObjectBehaviorType, parameters.ReferenceSpace, parameters.BoundsType, parameters.ReferencePosition, parameters.ToolConfiguration, parameters.LockAxes, parameters.ManipulationConstraintConfig, constraintArgs, parameters.TapToPlaceRotation);
        }

        /// <summary>
        /// Adds a widget to the list.
        /// </summary>
        /// <param name="manipulatedObject">Object to identify the widget the widget uses for manipulations.</param>
        /// <param name="widget">Widget to add.</param>
        public void AddWidget(ManipulationObjectInformation manipulatedObject, BaseManipulationWidget widget)
        {
            // A dictionary key can be added only once, so registering a second widget for the same
            // object throws instead of replacing the first. A null object throws as well. Call
            // ClearWidgets first when rebuilding the set.
            _widgets.Add(manipulatedObject, widget);
        }

        /// <summary>
        /// Gets a registered widget.
        /// </summary>
        /// <param name="manipulatedObject">Object identifing the wiget to retrieve.</param>
        /// <param name="widget">The registered widget for the <paramref name="manipulatedObject"/>, or <c>null</c>.</param>
        /// <returns>A value indicating if <paramref name="manipulatedObject"/> is registered.</returns>
        public bool GetWidget(ManipulationObjectInformation manipulatedObject, out BaseManipulationWidget widget)
        {
            // When the object is not registered, this returns false and sets widget to null.
            // Lookups use the equality defined by ManipulationObjectInformation.
            return _widgets.TryGetValue(manipulatedObject, out widget);
        }

        /// <summary>
        /// Removes all widgets.
        /// </summary>
        public void ClearWidgets()
        {
            // Only the registered widgets are removed. ObjectsToManipulate, Widget and the other
            // settings keep their values.
            _widgets.Clear();
        }
    }
}
