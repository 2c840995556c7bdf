/*
 * Settings for a wire that follows a CurvePath. Path and material are fixed at construction.
 * Diameter and vertices per segment change through setters that raise OnSettingsChanged on every
 * call, even when the value is unchanged. The constructor raises no event and leaves the vertex
 * count at 0 until SetVerticesPerSegment runs.
 */
using System;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Tools;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation
{
    public class CurveWireSettings : MeshCreationSettings
    {
        public float Diameter { get; private set; }
        public int WireVerticesPerSegment { get; private set; }
        public CurvePath CurvePath { get; }
        public Material TargetMaterial { get; }

        public event Action<CurveWireSettings> OnSettingsChanged;

        public CurveWireSettings(float diameter, CurvePath curvePath, Material targetMaterial)
        {
            Diameter = diameter;
            CurvePath = curvePath;
            TargetMaterial = targetMaterial;
        }

        public void SetVerticesPerSegment(int count)
        {
            WireVerticesPerSegment = count;
            OnSettingsChanged?.Invoke(this);
        }

        public void SetDiameter(float diameter)
        {
            Diameter = diameter;
            OnSettingsChanged?.Invoke(this);
        }
    }
}
