// Stand-in for the Isar SDK's CalriNia.Isar.ARSubsystems.IsarXRPlaneSubsystem (streaming SDK, AR subsystems): the client device's plane detection with scene-understanding plane types; no client, so no planes.
using System;
using UnityEngine.XR.ARSubsystems;

namespace CalriNia.Isar.ARSubsystems
{
    public class IsarXRPlaneSubsystem : XRPlaneSubsystem
    {
        [Flags]
        public enum PlaneTypes
        {
            None = 0,
            HorizontalDown = 1 << 0,
            HorizontalUp = 1 << 1,
            Vertical = 1 << 2,
            Table = 1 << 3,
            Seat = 1 << 4,
            Bed = 1 << 5,
            NoLabel = 1 << 6
        }

        /// <summary>Which plane kinds the client is asked to report.</summary>
        public PlaneTypes RequestedPlaneTypes { get; set; } = PlaneTypes.HorizontalUp | PlaneTypes.HorizontalDown | PlaneTypes.Vertical;
    }
}
