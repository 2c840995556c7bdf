/*
 * Holds a tileset adjustment menu's position, rotation, resolution quality and scale, compared by
 * value as a record struct.
 */
using System;
using UnityEngine;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{
    internal record struct TilesetAdjustmentMenuState : IEquatable<TilesetAdjustmentMenuState>
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public _Absorber.AppUI.Components.Field.Utils.Enums.Quality Resolution;
        public float Scale;
    }
}
