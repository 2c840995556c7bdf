// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.Binding: ties a source property path to a target property; changes flow one way, both ways or back to the source.
using System;
using System.Globalization;
using System.Reflection;
using Peppermint.DataBinding.Internal;

namespace Peppermint.DataBinding
{
    public class Binding : IBinding
    {
        public enum BindingMode
        {
            OneWay,
            TwoWay,
            OneWayToSource,
        }

        public enum ConversionMode
        {
            Automatic,
            None,
            Parameter,
            ValueConverter,
            Custom,
        }

        [Flags]
        public enum ControlFlags
        {
            None = 0,
            DisableConversion = 1,
            ResetTargetValue = 2,
            IgnoreSourceFilter = 4,
            // The target member is written through its set method only (it may have no getter).
            SetMethod = 8,
        }


        readonly string sourcePath;
        readonly string[] sourceSegments;
        readonly object target;
        readonly string targetPath;
        readonly BindingMode mode;
        readonly ConversionMode conversionMode;
        readonly IValueConverter converter;
        ControlFlags flags;
        object source;
        INotifyPropertyChanged sourceNotifier;
        INotifyPropertyChanged targetNotifier;
        bool updating;

        public Binding(string sourcePath, object target, string targetPath)
            : this(sourcePath, target, targetPath, BindingMode.OneWay, ConversionMode.Automatic, null)
        {
        }

        public Binding(string sourcePath, object target, string targetPath, BindingMode mode)
            : this(sourcePath, target, targetPath, mode, ConversionMode.Automatic, null)
        {
        }

        public Binding(string sourcePath, object target, string targetPath, BindingMode mode, ConversionMode conversionMode, IValueConverter converter)
        {
            if (string.IsNullOrEmpty(sourcePath)) throw new ArgumentException("Binding needs a source path.", nameof(sourcePath));
            this.sourcePath = sourcePath;
            sourceSegments = sourcePath.Split('.');
            this.target = target ?? throw new ArgumentNullException(nameof(target));
            this.targetPath = targetPath;
            this.mode = mode;
            this.conversionMode = conversionMode;
            this.converter = converter;
        }

        public string SourcePath => sourcePath;
        public string TargetPath => targetPath;
        public object Target => target;
        public object Source => source;
        public BindingMode Mode => mode;
        public bool IsBound => source != null;

        public void SetFlags(ControlFlags value) => flags |= value;

        public void ClearFlags(ControlFlags value) => flags &= ~value;

        /// <summary>Binds to the source: pushes the current value (to the target, or back for OneWayToSource) and follows later changes.</summary>
        public void Bind(object source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (IsBound) Unbind();
            this.source = source;

            sourceNotifier = source as INotifyPropertyChanged;
            if (sourceNotifier != null && mode != BindingMode.OneWayToSource) sourceNotifier.PropertyChanged += OnSourcePropertyChanged;

            targetNotifier = target as INotifyPropertyChanged;
            if (targetNotifier != null && mode != BindingMode.OneWay) targetNotifier.PropertyChanged += OnTargetPropertyChanged;

            if (mode == BindingMode.OneWayToSource) UpdateSource();
            else UpdateTarget();
        }

        public void Unbind()
        {
            if (!IsBound) return;
            if (sourceNotifier != null) sourceNotifier.PropertyChanged -= OnSourcePropertyChanged;
            if (targetNotifier != null) targetNotifier.PropertyChanged -= OnTargetPropertyChanged;
            if ((flags & ControlFlags.ResetTargetValue) != 0 && mode != BindingMode.OneWayToSource)
            {
                var member = MemberAccessor.FindMember(target.GetType(), targetPath);
                if (member != null) MemberAccessor.SetMember(target, member, DefaultOf(MemberAccessor.MemberType(member)));
            }
            sourceNotifier = null;
            targetNotifier = null;
            source = null;
        }

        void OnSourcePropertyChanged(object sender, string propertyName)
        {
            // With IgnoreSourceFilter every change of the source refreshes the target.
            if ((flags & ControlFlags.IgnoreSourceFilter) != 0 || propertyName == null || propertyName == sourceSegments[0]) UpdateTarget();
        }

        void OnTargetPropertyChanged(object sender, string propertyName)
        {
            if (propertyName == null || propertyName == targetPath) UpdateSource();
        }

        /// <summary>Copies the source value to the target, converted to the target member's type.</summary>
        public void UpdateTarget()
        {
            if (!IsBound || updating) return;
            if (!TryGetSourceOwner(out var owner, out var sourceMember)) return;
            var targetMember = MemberAccessor.FindMember(target.GetType(), targetPath)
                               ?? throw new InvalidOperationException("Binding: target '" + target.GetType().Name + "' has no member '" + targetPath + "'.");
            var value = MemberAccessor.GetMember(owner, sourceMember);
            var converted = ConvertValue(value, MemberAccessor.MemberType(targetMember), false);
            updating = true;
            try
            {
                MemberAccessor.SetMember(target, targetMember, converted);
            }
            finally
            {
                updating = false;
            }
        }

        /// <summary>Copies the target value back to the source, converted to the source member's type.</summary>
        public void UpdateSource()
        {
            if (!IsBound || updating) return;
            if (!TryGetSourceOwner(out var owner, out var sourceMember)) return;
            var targetMember = MemberAccessor.FindMember(target.GetType(), targetPath)
                               ?? throw new InvalidOperationException("Binding: target '" + target.GetType().Name + "' has no member '" + targetPath + "'.");
            var value = MemberAccessor.GetMember(target, targetMember);
            var converted = ConvertValue(value, MemberAccessor.MemberType(sourceMember), true);
            updating = true;
            try
            {
                MemberAccessor.SetMember(owner, sourceMember, converted);
            }
            finally
            {
                updating = false;
            }
        }

        /// <summary>Walks the dotted source path to the object that owns the last member.</summary>
        bool TryGetSourceOwner(out object owner, out MemberInfo member)
        {
            owner = source;
            member = null;
            for (var i = 0; i < sourceSegments.Length; i++)
            {
                if (owner == null) return false;
                member = MemberAccessor.FindMember(owner.GetType(), sourceSegments[i]);
                if (member == null)
                {
                    throw new InvalidOperationException("Binding: source '" + owner.GetType().Name + "' has no member '" + sourceSegments[i] + "' (path '" + sourcePath + "').");
                }
                if (i < sourceSegments.Length - 1) owner = MemberAccessor.GetMember(owner, member);
            }
            return true;
        }

        object ConvertValue(object value, Type type, bool back)
        {
            if ((flags & ControlFlags.DisableConversion) != 0 || conversionMode == ConversionMode.None) return value;
            if (converter != null && (conversionMode == ConversionMode.ValueConverter || conversionMode == ConversionMode.Custom
                                                                                      || conversionMode == ConversionMode.Automatic))
            {
                return back ? converter.ConvertBack(value, type) : converter.Convert(value, type);
            }
            return AutoConvert(value, type);
        }

        internal static object AutoConvert(object value, Type type)
        {
            if (value == null) return DefaultOf(type);
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return value is string s ? Enum.Parse(underlying, s) : Enum.ToObject(underlying, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException("Binding: cannot convert '" + value.GetType().Name + "' to '" + type.Name + "'.");
        }

        static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
