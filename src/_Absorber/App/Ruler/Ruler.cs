/*
 * Scene ruler: when the base class reports a new scale, it moves the end of the child LineRenderer
 * to that length.
 */
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using VLB;
using Random = UnityEngine.Random;


namespace _Absorber.App.Ruler
{
    public class Ruler : RulerBase
    {
        private LineRenderer scaleLine;

        protected override void Awake()
        {
            base.Awake();
            scaleLine = GetComponentInChildren<LineRenderer>();
        }

        protected override void UpdateVisual(float scale)
        {
            // Points 1 and 2 both sit at -scale on local x, the second raised by 0.015 to form the
            // end tick; other points keep their prefab positions.
            scaleLine.SetPosition(1, new Vector3(-scale, 0, 0f));
            scaleLine.SetPosition(2, new Vector3(-scale, 0.015f, 0f));
        }
    }
}
