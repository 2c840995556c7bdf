/*
 * Stores explosion settings: a multiplier and a factor, an enable flag per axis and an
 * ExplosionDirection per axis, readable through properties and changed only by the setters, Reset,
 * CopyValuesFrom and FromBytes. Each of those mutators assigns first and then raises
 * OnParamtersChanged once; setters, Reset and CopyValuesFrom pass the caller's synchronize flag,
 * FromBytes always passes false. ToBytes and FromBytes rely on the same fixed field order, so they
 * must be changed together. Equality checks all eight fields, with floats compared approximately.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion {
    [Serializable]
    public class ExplosionParamters : IEquatable<ExplosionParamters>, ISynchronizable {
        /// <summary>
        /// The Range attribute only limits the inspector; the setters do not clamp, so code can
        /// store values outside 0 to 1.
        /// </summary>
        [SerializeField]
        [Range(0, 1f)]
        private float _multiplierSlider;

        /// <summary>
        /// All axes start enabled, the same state Reset restores.
        /// </summary>
        [SerializeField] private bool _x = true;
        [SerializeField] private bool _y = true;
        [SerializeField] private bool _z = true;

        [Range(0, 1f), SerializeField]
        private float _factor;

        [SerializeField]
        private ExplosionDirection _xDirection;
        [SerializeField]
        private ExplosionDirection _yDirection;
        [SerializeField]
        private ExplosionDirection _zDirection;

        /// <summary>
        /// Receives the changed instance and the synchronize flag given to the mutator.
        /// </summary>
        public Action<ExplosionParamters, bool> OnParamtersChanged;

        public float MultiplierSlider => _multiplierSlider;
        public bool X => _x;
        public bool Y => _y;
        public bool Z => _z;
        public float Factor => _factor;
        public ExplosionDirection XDirection => _xDirection;
        public ExplosionDirection YDirection => _yDirection;
        public ExplosionDirection ZDirection => _zDirection;

        /// <summary>
        /// Setters do not compare against the old value, so the event fires even when the value is
        /// unchanged.
        /// </summary>
        public void SetMultiplierSlider(float value, bool synchronize) {
            _multiplierSlider = value;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetX(bool value, bool synchronize) {
            _x = value;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetY(bool value, bool synchronize) {
            _y = value;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetZ(bool value, bool synchronize) {
            _z = value;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetFactor(float value, bool synchronize) {
            _factor = value;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetXDirection(ExplosionDirection direction, bool synchronize) {
            _xDirection = direction;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetYDirection(ExplosionDirection direction, bool synchronize) {
            _yDirection = direction;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public void SetZDirection(ExplosionDirection direction, bool synchronize) {
            _zDirection = direction;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        /// <summary>
        /// Restores zero multiplier and factor, all axes enabled and Both for every direction, then
        /// raises the event a single time after all fields are set.
        /// </summary>
        public void Reset(bool synchronize) {
            _multiplierSlider = 0;
            _x = true;
            _y = true;
            _z = true;
            _factor = 0;
            _xDirection = ExplosionDirection.Both;
            _yDirection = ExplosionDirection.Both;
            _zDirection = ExplosionDirection.Both;
            OnParamtersChanged?.Invoke(this, synchronize);
        }

        public bool Equals(ExplosionParamters other) {
            // Mathf.Approximately treats floats within a tiny tolerance as equal, so for example
            // 0.5f and 0.5000001f match.
            return Mathf.Approximately(MultiplierSlider, other.MultiplierSlider) && _x == other._x &&
                _y == other._y && _z == other._z && Mathf.Approximately(_factor, other._factor) &&
                _xDirection == other._xDirection && _yDirection == other._yDirection &&
                _zDirection == other._zDirection;
        }

        public override bool Equals(object obj) {
            return obj is ExplosionParamters other && Equals(other);
        }

        /// <summary>
        /// Combines multiplier, the three flags and factor by multiplying by 397 and XOR-ing; the
        /// three directions are not part of the hash.
        /// </summary>
        public override int GetHashCode() {
            return (((MultiplierSlider.GetHashCode() * 397 ^ X.GetHashCode()) * 397 ^ Y.GetHashCode()) * 397 ^
                Z.GetHashCode())
                * 397 ^ Factor.GetHashCode();
        }

        /// <summary>
        /// Each field is encoded on its own, and directions are cast to Enum to use the provider's
        /// enum encoding.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider) {
            var multiplierSlider = serializationProvider.ToBytes(MultiplierSlider);
            var x = serializationProvider.ToBytes(X);
            var y = serializationProvider.ToBytes(Y);
            var z = serializationProvider.ToBytes(Z);
            var factor = serializationProvider.ToBytes(Factor);
            var xDirection = serializationProvider.ToBytes((Enum)_xDirection);
            var yDirection = serializationProvider.ToBytes((Enum)_yDirection);
            var zDirection = serializationProvider.ToBytes((Enum)_zDirection);

            // Parts are joined in the order multiplier, X, Y, Z, factor, then the X, Y and Z
            // directions.
            var buffer = new ByteBuffer(new[] { multiplierSlider, x, y, z, factor, xDirection, yDirection, zDirection });
            return buffer.Array;
        }

        /// <summary>
        /// Reads in exactly the order ToBytes writes, each call advancing the segment so whatever
        /// follows starts at the right byte.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes) {
            _multiplierSlider = serializationProvider.ReadFloat(ref bytes);
            _x = serializationProvider.ReadBool(ref bytes);
            _y = serializationProvider.ReadBool(ref bytes);
            _z = serializationProvider.ReadBool(ref bytes);
            _factor = serializationProvider.ReadFloat(ref bytes);
            _xDirection = serializationProvider.ReadEnum<ExplosionDirection>(ref bytes);
            _yDirection = serializationProvider.ReadEnum<ExplosionDirection>(ref bytes);
            _zDirection = serializationProvider.ReadEnum<ExplosionDirection>(ref bytes);

            // Raised once after all eight fields are read, always with false.
            OnParamtersChanged?.Invoke(this, false);
        }

        /// <summary>
        /// Copies the eight fields directly, not the subscribers, and raises one event afterwards.
        /// </summary>
        public void CopyValuesFrom(ExplosionParamters source, bool synchronize) {
            _multiplierSlider = source._multiplierSlider;
            _x = source._x;
            _y = source._y;
            _z = source._z;
            _factor = source._factor;
            _xDirection = source._xDirection;
            _yDirection = source._yDirection;
            _zDirection = source._zDirection;

            OnParamtersChanged?.Invoke(this, synchronize);
        }
    }
}
