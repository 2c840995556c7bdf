/*
 * Sends a serialized point and index to the drawn object held by the base DrawingTool through
 * server RPC calls, to append, insert or replace points of a line. Begin starts a drawing, and the
 * point methods all read _currentDrawnObject, so it must be non-null before they run.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Tools;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.App.Tools
{
    public class LineTool : DrawingTool
    {
        /// <summary>
        /// Position sent by Add, Insert and UpdatePoint.
        /// </summary>
        [SerializeField]
        private Vector3 point;
        
        /// <summary>
        /// Place in the object's point list used by Insert and UpdatePoint; Add ignores it.
        /// </summary>
        [SerializeField]
        private int index;
        

        /// <summary>
        /// Reports the current drawn object's locatable point, not one owned by the tool.
        /// </summary>
        public override UniversalMapLocatable GetMapLocatable()
        {
            return _currentDrawnObject.mapLocatablePoint;
        }
        
        /// <summary>
        /// Both Relocate overloads are empty, so moving this tool changes nothing.
        /// </summary>
        public override void Relocate(Location location)
        {
            
        }

        public override void Relocate(Vector3 position)
        {
        }

        private void Begin()
        {
            StartDrawing();
        }
        
        private void Add()
        {
            _currentDrawnObject.AddPoint_ServerRPC(point);
        }
        
        private void Insert()
        {
          _currentDrawnObject.InsertPoint_ServerRPC(index, point);
        }
        
        private void UpdatePoint()
        {
            _currentDrawnObject.UpdatePoint_ServerRPC(index, point);
        }
        
    }
}
