/*
 * Component that holds a TriangulatedPolygon, shows it inline in the inspector, exposes it
 * read-only and carries a public refresh flag.
 */
using AmplifyImpostors;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Polygon
{
    public class PolygonAreaDisplay : SerializedMonoBehaviour
    {
        [SerializeField, InlineEditor, HideLabel]
        private TriangulatedPolygon polygon;

        public TriangulatedPolygon Polygon => polygon;

        public bool refresh;
    }
}
