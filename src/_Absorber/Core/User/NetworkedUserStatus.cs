/*
 * Positional record struct with a user's identity, mute, role, color and admin state for network
 * sync, embedding the platform status record by value. Netcode copies it byte for byte through
 * INetworkSerializeByMemcpy, so its fields have to stay unmanaged. That is why the name is a fixed
 * 32-byte string, and adding a managed field such as a string would break the copy.
 */
using _Absorber.Core.Managers.Privileges;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.User
{
    public record struct NetworkedUserStatus : INetworkSerializeByMemcpy
    {
        public NetworkedUserStatus(uint UserId, FixedString32Bytes UserName, NetworkedPlatformStatus Platform, bool IsMuted,
            RoleFlag Role, Color Color, bool IsAdmin)
        {
            this.UserId = UserId;
            this.UserName = UserName;
            this.Platform = Platform;
            this.IsMuted = IsMuted;
            this.Role = Role;
            this.Color = Color;
            this.IsAdmin = IsAdmin;
        }
        
        public uint UserId { get; set; }
        public FixedString32Bytes UserName { get; set; }
        /// <summary>
        /// Because Platform is returned as a copy, changing one of its fields means assigning a
        /// whole new status value.
        /// </summary>
        public NetworkedPlatformStatus Platform { get; set; }
        public bool IsMuted { get; set; }
        public RoleFlag Role { get; set; }
        public Color Color { get; set; }
        public bool IsAdmin { get; set; }

        public readonly void Deconstruct(out uint UserId, out FixedString32Bytes UserName, out NetworkedPlatformStatus Platform,
            out bool IsMuted, out RoleFlag Role, out Color Color, out bool IsAdmin)
        {
            UserId = this.UserId;
            UserName = this.UserName;
            Platform = this.Platform;
            IsMuted = this.IsMuted;
            Role = this.Role;
            Color = this.Color;
            IsAdmin = this.IsAdmin;
        }
    }
}
