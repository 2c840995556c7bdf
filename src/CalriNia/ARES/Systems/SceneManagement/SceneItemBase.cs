/*
 * Leaf nodes of the saved-scene tree. AtomicItem<T> holds one value in a Unity-serialized field,
 * exposes it through a virtual Value property and reports itself atomic. The subclasses fix T to a
 * bool, float, int, string, vector, quaternion, hierarchy tree or transform info. None of them
 * overrides Type, so each keeps the base key unless a further subclass sets one.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    [Serializable]
    public abstract class AtomicItem<T> : BaseSerializableItem
    {
        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the field name _itemValue into
        /// this field. HideInInspector keeps it out of the Inspector, while SerializeField still
        /// serializes it although it is protected.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_itemValue")]
        protected T ItemValue;

        /// <summary>
        /// Only subclasses construct atomic items, each passing the initial value straight into the
        /// field.
        /// </summary>
        protected AtomicItem(T value)
        {
            this.ItemValue = value;
        }

        public override bool IsAtomicItem => true;

        public virtual T Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class BoolItem : AtomicItem<bool>
    {
        public BoolItem(bool value) : base(value)
        {
        }

        /// <summary>
        /// The override reads and writes the same field as the base, so Value behaves the same
        /// through either type; the sibling classes follow this pattern.
        /// </summary>
        public override bool Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }
    
    public class FloatItem : AtomicItem<float>
    {
        public FloatItem(float value) : base(value)
        {
        }

        public override float Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class HierarchyTreeItem : AtomicItem<Services.HierarchyService.HierarchyTree>
    {
        public HierarchyTreeItem(Services.HierarchyService.HierarchyTree tree) : base(tree)
        {
        }

        public override Services.HierarchyService.HierarchyTree Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class IntItem : AtomicItem<int>
    {
        public IntItem(int value) : base(value)
        {
        }

        public override int Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    /// <summary>
    ///     Atomic item for saving the rotation state.
    /// </summary>
    public class QuaternionItem : AtomicItem<Quaternion>
    {
        public QuaternionItem(Quaternion value) : base(value)
        {
        }

        public override Quaternion Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class StringItem : AtomicItem<string>
    {
        public StringItem(string value) : base(value)
        {
        }

        public override string Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    /// <summary>
    ///     Atomic item for saving the transform hierarchy state.
    /// </summary>
    public class TransformInfoItem : AtomicItem<VeldeLin.Definitions.Transforms.TransformInfo>
    {
        /// <summary>
        /// Stores the given TransformInfo as is.
        /// </summary>
        public TransformInfoItem(VeldeLin.Definitions.Transforms.TransformInfo root) : base(root)
        {
        }

        /// <summary>
        /// Builds the stored TransformInfo from a live Unity Transform by passing it to the
        /// TransformInfo constructor.
        /// </summary>
        public TransformInfoItem(UnityEngine.Transform root) : base(new VeldeLin.Definitions.Transforms.TransformInfo(root))
        {
        }

        public override VeldeLin.Definitions.Transforms.TransformInfo Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class Vector2Item : AtomicItem<Vector2>
    {
        public Vector2Item(Vector2 value) : base(value)
        {
        }

        public override Vector2 Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }

    public class Vector3Item : AtomicItem<Vector3>
    {
        public Vector3Item(Vector3 value) : base(value)
        {
        }

        public override Vector3 Value
        {
            get => ItemValue;

            set => ItemValue = value;
        }
    }
}
