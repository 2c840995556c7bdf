/*
 * Lets the user edit one feature's geometry on the map through pooled visualizers, one per vertex
 * and one per segment midpoint. The constructor subscribes to the pointer-click and delete input
 * actions, builds the visuals and selects the last vertex. Dragging a vertex writes its location
 * into the edit tool and refreshes the two adjacent midpoints. Pressing a midpoint inserts a
 * vertex there and hands the ongoing drag to it. Polygons are treated as rings: the first placed
 * point is stored twice, so one fewer vertex visual than stored positions is shown. Dispose
 * releases the edit tool, cancels pending async work and unsubscribes the input handlers.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Core.Utility.Audio;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    [AbsLog]
    public partial class FeatureObjectInteractionHandler : IDisposable, IKillable
    {
        /// <summary>
        /// Raised once from Dispose and then cleared.
        /// </summary>
        public event IKillable.KillHandler? OnKill;
        /// <summary>
        /// The handler has no scene object of its own.
        /// </summary>
        public GameObject? OwnerObject => null;
        
        /// <summary>
        /// Receives the selected vertex's location whenever it is selected or moved.
        /// </summary>
        public Action<NetworkLocation>? OnSelectedNodeLocationChanged;
        
        /// <summary>
        /// Minimum gap between deletions, which keeps one input from removing several vertices.
        /// </summary>
        private const int CooldownMs = 100;
        
        /// <summary>
        /// Forwarded straight to the edit tool, which holds the value.
        /// </summary>
        public DynamicGeometryAltitudeType AltitudeType 
        {
            get => _editTool.CurrentGeometryAltitudeType;
            set => _editTool.CurrentGeometryAltitudeType = value;
        }
        
        private readonly BaseFeatureObjectEditTool _editTool;
        private readonly DynamicFeatureGeometryType _geometryType;

        private readonly GeometryEntryVisualizer? _pointPrefab;
        private readonly GeometryEntryVisualizer? _midpointPrefab;
        
        /// <summary>
        /// Index i shows stored position i. In ring mode the closing duplicate position has no
        /// visual.
        /// </summary>
        private readonly List<GeometryEntryVisualizer> _pointVisuals = new();
        /// <summary>
        /// Index i sits between positions i and i+1, so there are GeometryPositionCount - 1 of
        /// them. For a triangle stored as [A,B,C,A] that gives AB, BC and CA.
        /// </summary>
        private readonly List<GeometryEntryVisualizer> _midpointVisuals = new();
        
        /// <summary>
        /// Cancelled in Dispose so that deferred selections and cooldown resets stop.
        /// </summary>
        private readonly CancellationTokenSource _disposeSource = new();
        
        private readonly bool _ringMode;
        private readonly bool _lockMapActions;
        
        private readonly LocatablesActionMap _actions;
        private readonly ActionStackActionMap _stack;
        
        /// <summary>
        /// The vertex that a midpoint press hands the drag to. It is cleared by any vertex click.
        /// </summary>
        private GeometryEntryVisualizer? _midPointTarget;
        /// <summary>
        /// The last selected vertex. Delete input acts on it.
        /// </summary>
        private GeometryEntryVisualizer? _currentTarget;
        
        private bool _inCooldown;
        
        public FeatureObjectInteractionHandler(
            BaseFeatureObjectEditTool editTool,
            DynamicGeometryAltitudeType altitudeType = default,
            bool lockMapActions = false)
        {
            // Throws before any input subscription is made, so a rejected tool leaves no handlers
            // behind.
            if (editTool.CurrentFeature == null)
                throw new ArgumentNullException();

            _actions = ActionMapContainer.Instance.Locatables;
            _actions.PointerClickInvoked += OnInputPointerClick;
            
            ActionMapContainer.Instance.SetLocatableActionState(true);
            
            _stack = ActionMapContainer.Instance.ActionStack;
            _stack.DeleteInvoked += OnDeleteInvoked;
            
            _editTool = editTool;
            _geometryType = _editTool.CurrentFeature.Geometry.GeometryType;
            
            var visualPrefabs = FeatureObjectEditVisuals.Instance.GetVisualizerPrefabs(_geometryType);
            _pointPrefab = visualPrefabs.pointVisualizer;
            _midpointPrefab = visualPrefabs.midpointVisualizer;
            
            _ringMode = _geometryType == DynamicFeatureGeometryType.Polygon;
            
            // Set before BuildGeometryVisualizer so the visuals are placed with the requested
            // altitude type.
            editTool.CurrentGeometryAltitudeType = altitudeType;
            _lockMapActions = lockMapActions;
            
            BuildGeometryVisualizer();
            
            if (_pointVisuals.Count > 0)
                EventSystem.current.SetSelectedGameObject(_pointVisuals[^1].gameObject);
        }

        /// <summary>
        /// Creates or returns visuals first, then positions them. Locations can only be assigned
        /// once the counts match the geometry.
        /// </summary>
        public void BuildGeometryVisualizer()
        {
            SyncVisualObjects();
            SyncVisualLocations();
        }
        
        public void UpdateCurrentCoordinate(NetworkLocation location)
        {
            _editTool.EditCoordinateInFeature(location);
        }
        
        public void UpdateGeometryVisuals()
        {
            SyncVisualLocations();
        }
        
        /// <summary>
        /// Grows or shrinks both visual lists only at their ends. Existing visuals therefore keep
        /// their index after a rebuild.
        /// </summary>
        private void SyncVisualObjects()
        {
            if (_pointPrefab == null)
                return;

            var targetPointCount = _editTool.GeometryPositionCount;
            // Ring mode hides the closing duplicate position. For example, 4 stored positions give
            // 3 vertex visuals.
            var pointOffset = _ringMode ? -1 : 0;
            
            while (_pointVisuals.Count != targetPointCount + pointOffset)
            {
                if (_pointVisuals.Count > targetPointCount + pointOffset)
                {
                    // Guards a negative target. An empty polygon gives 0 + (-1) = -1, which would
                    // otherwise loop forever.
                    if (_pointVisuals.Count == 0)
                        break;
                                    
                    var removedVisual = _pointVisuals[^1];
                    
                    _pointVisuals.Remove(removedVisual);
                    
                    FeatureObjectEditVisuals.Instance.ReturnVisualiserToPool(this, _pointPrefab, removedVisual);
                    
                    continue;
                }
                
                var newVisual = FeatureObjectEditVisuals.Instance.GetVisualizerFromPool(this, _pointPrefab);
                
                // A pool miss is treated as fatal rather than leaving the list short.
                if (newVisual == null)
                    throw new ArgumentNullException();

                _pointVisuals.Add(newVisual);
                
                // Handlers are attached only when a visual is created from the pool.
                newVisual.OnLocationUpdated += OnLocationUpdated;
                newVisual.OnSelected += OnPointSelected;
                newVisual.OnDeselected += OnPointDeselected;
                newVisual.OnClicked += OnPointClicked;
            }
            
            // Some geometry types have no midpoint prefab, so midpoints are skipped entirely.
            if (_midpointPrefab == null)
                return;
            
            // One midpoint per consecutive pair of stored positions, so the closing ring edge is
            // included.
            targetPointCount -= 1;
            
            while (_midpointVisuals.Count != targetPointCount)
            {
                if (_midpointVisuals.Count > targetPointCount)
                {
                    if (_midpointVisuals.Count == 0)
                        break;
                                    
                    var removedVisual = _midpointVisuals[^1];
                    
                    _midpointVisuals.Remove(removedVisual);
                    
                    FeatureObjectEditVisuals.Instance.ReturnVisualiserToPool(this, _midpointPrefab, removedVisual);
                    
                    continue;
                }
                
                var newVisual = FeatureObjectEditVisuals.Instance.GetVisualizerFromPool(this, _midpointPrefab);
                
                if (newVisual == null)
                    throw new ArgumentNullException();

                _midpointVisuals.Add(newVisual);
                
                newVisual.OnDragged += OnMidPointDragged;
                newVisual.OnPointerDowned += OnMidPointDowned;
            }
        }
        
        private void SyncVisualLocations()
        {
            // Reads positions straight from the feature and writes them onto visuals by index.
            var currentPositions = _editTool.CurrentFeature!.Geometry.Positions;
            var offset = _editTool.CurrentFeature.Geometry.SurfaceOffset;
            
            var pointCount = currentPositions.Length;
            
            for (var i = 0; i < pointCount; i++)
            {
                // Stops at the visual count. In ring mode this leaves the closing duplicate
                // unshown.
                if (i >= _pointVisuals.Count)
                    break;
                
                var visual = _pointVisuals[i];
                visual.SurfaceOffset = offset;
                visual.TrueLocation = currentPositions[i];
            }
            
            // Midpoint i uses positions i and i+1, so the last position starts no segment.
            pointCount--;
            
            for (var i = 0; i < pointCount; i++)
            {
                if (i >= _midpointVisuals.Count)
                    break;
                
                var visual = _midpointVisuals[i];
                var midpointLocation = ConversionHelper
                    .GetMidPointBetweenLocations(currentPositions[i], currentPositions[i + 1]);
                
                visual.SurfaceOffset = offset;
                visual.TrueLocation = midpointLocation;
            }
        }

        /// <summary>
        /// Handles a vertex drag: it writes the new location to the tool, notifies listeners, and
        /// then refreshes only the affected midpoints instead of rebuilding.
        /// </summary>
        private void OnLocationUpdated(GeometryEntryVisualizer point)
        {
            var index = _pointVisuals.IndexOf(point);
                    
            if(index < 0)
            {
                Logger.ZLogError($"Invalid point attempted to update the visual handler!");
                return;
            }
            
            UpdateToolData(index, point);
            
            OnSelectedNodeLocationChanged?.Invoke(point.TrueLocation);
            
            UpdateMidpoints(index);
        }
        
        private void UpdateToolData(int index, GeometryEntryVisualizer point)
        {
            // The tool edits and updates at CurrentIndex, so the index must be set first.
            _editTool.CurrentIndex = index;
            _editTool.EditCoordinateInFeature(point.TrueLocation);
            _editTool.UpdateFeatureProperties();
        } 

        /// <summary>
        /// Marks the vertex as current in the tool. With map locking on, world-map input is
        /// disabled while a vertex is selected.
        /// </summary>
        private void OnPointSelected(GeometryEntryVisualizer point, BaseEventData _)
        {
            ActionMapContainer.Instance.SetLocatableActionState(true);
            
            if (_lockMapActions)
                ActionMapContainer.Instance.SetWorldMapActionState(false);
                  
            var index = _pointVisuals.IndexOf(point);
                    
            if(index < 0)
            {
                Logger.ZLogError($"Invalid point attempted to update the visual handler!");
                return;
            }
                    
            _editTool.CurrentIndex = index;
            OnSelectedNodeLocationChanged?.Invoke(point.TrueLocation);
            
            // Clears the manual highlight on the previously targeted vertex.
            if (_currentTarget != point && _currentTarget != null)
                _currentTarget.SetManualSelected(false);
            
            _currentTarget = point;
        }

        /// <summary>
        /// Restores world-map input when locking is on. It keeps the current target flagged through
        /// SetManualSelected(true) after the event system drops its selection.
        /// </summary>
        private void OnPointDeselected(GeometryEntryVisualizer point, BaseEventData data)
        {
            if (_lockMapActions)
            {
                ActionMapContainer.Instance.SetWorldMapActionState(true);
                ActionMapContainer.Instance.SetLocatableActionState(false);
            }
            
            if(_currentTarget != null)
                _currentTarget.SetManualSelected(true);
        }
        
        private void OnPointClicked(GeometryEntryVisualizer point, PointerEventData eventData)
        {
            // Any vertex click cancels a pending midpoint drag handoff.
            _midPointTarget = null;
                    
            if (eventData.button != PointerEventData.InputButton.Right)
                return;
                    
            if(eventData.dragging)
                return;

            // The selection is cleared on the event before deleting, because the clicked visual
            // may go back to the pool.
            eventData.selectedObject = null;
                    
            DeleteLogic(point);
        }

        /// <summary>
        /// Passes the drag on only after a midpoint press has chosen a target vertex.
        /// </summary>
        private void OnMidPointDragged(GeometryEntryVisualizer point, PointerEventData data)
        {
            if (_midPointTarget == null)
                return;

            FocusSwap(data);
        }

        /// <summary>
        /// Inserts a vertex at the pressed midpoint. It rebuilds the visuals and moves the drag
        /// onto the vertex visual at the insert index.
        /// </summary>
        private void OnMidPointDowned(GeometryEntryVisualizer point, PointerEventData data)
        {
            var targetActionPointIndex = TryGetMidpointTarget(point);
                    
            if(targetActionPointIndex < 0 || _midPointTarget == null)
                return;

            _editTool.CurrentIndex = targetActionPointIndex;
            _editTool.InsertCoordinateIntoFeature(point.TrueLocation);
                    
            BuildGeometryVisualizer();
                    
            FocusSwap(data);
        }

        /// <summary>
        /// Waits one frame before selecting. It does nothing if the handler was disposed in the
        /// meantime.
        /// </summary>
        private static async UniTaskVoid SelectNewObjectAsync(GameObject obj, CancellationToken token)
        {
            await UniTask.NextFrame(token).SuppressCancellationThrow();
            
            if (token.IsCancellationRequested)
                return;
            
            EventSystem.current.SetSelectedGameObject(obj);
        }
        
        /// <summary>
        /// A moved vertex i touches midpoint i (to i+1) and midpoint i-1. For a ring with i = 0,
        /// the previous one wraps to the last midpoint. For a triangle, that means midpoints 0 and
        /// 2.
        /// </summary>
        private void UpdateMidpoints(int updatedIndex)
        {
            var prevIndex = updatedIndex - 1;
            
            if (_ringMode && prevIndex < 0)
                prevIndex = _midpointVisuals.Count - 1;
            
            RecalculateMidpoint(updatedIndex);
            RecalculateMidpoint(prevIndex);
        }
        
        private void RecalculateMidpoint(int midPointId)
        {
            // Out-of-range ids are ignored, such as -1 on an open line when its first vertex
            // moves.
            if(midPointId < 0 || midPointId >= _midpointVisuals.Count)
                return;
            
            var midpointVisual = _midpointVisuals[midPointId];
            var geometry = _editTool.CurrentFeature!.Geometry;

            var newPos = ConversionHelper.GetMidPointBetweenLocations(
                geometry.Positions[midPointId],
                geometry.Positions[midPointId + 1]);
            
            midpointVisual.TrueLocation = newPos;
        }

        /// <summary>
        /// Clears the deletion cooldown after CooldownMs unless the handler has been disposed.
        /// </summary>
        private async UniTaskVoid ResetCooldown(CancellationToken token)
        {
            await UniTask.Delay(CooldownMs, cancellationToken: token);
            _inCooldown = false;
        }

        /// <summary>
        /// Ends the drag on the currently selected object. It then points the press, click and drag
        /// targets at the new vertex and begins a drag there, so the pointer keeps dragging without
        /// a new press.
        /// </summary>
        private void FocusSwap(PointerEventData data)
        {
            if (_midPointTarget == null)
                return;

            var obj = _midPointTarget.gameObject;
            
            if (obj == null)
                return;

            ExecuteEvents.Execute(data.selectedObject, data, ExecuteEvents.endDragHandler);
            
            data.selectedObject = obj;
            
            data.pointerPress = obj;
            data.pointerClick = obj;
            data.pointerDrag = obj;
            
            ExecuteEvents.Execute(obj, data, ExecuteEvents.beginDragHandler);
        }
        
        /// <summary>
        /// Midpoint k lies before vertex k+1, so k+1 is returned. In ring mode a past-the-end index
        /// wraps to 0: with 3 vertices, midpoint 2 yields 0. On an open line the index falls back
        /// to k.
        /// </summary>
        private int TryGetMidpointTarget(GeometryEntryVisualizer midPoint)
        {
            var midpointTargetIndex = _midpointVisuals.IndexOf(midPoint);
            
            if(midpointTargetIndex < 0)
                return midpointTargetIndex;
                    
            midpointTargetIndex += 1;
            
            if (midpointTargetIndex >= _pointVisuals.Count)
                midpointTargetIndex = _ringMode ? 0 : midpointTargetIndex - 1;
            
            // Since visuals keep their index across rebuilds, this visual is still the one at the
            // target index after the insert.
            _midPointTarget = _pointVisuals[midpointTargetIndex];

            return midpointTargetIndex;
        }
        
        /// <summary>
        /// Places a new vertex on the map surface under the pointer.
        /// </summary>
        private void OnInputPointerClick(InputActionPhase phase)
        {
            if (phase != InputActionPhase.Performed)
                return;

            var isTypeSingle = _geometryType == DynamicFeatureGeometryType.Point;
            var hasPoints = _editTool.GeometryPositionCount > 0;
            
            // A Point geometry accepts only one coordinate.
            if (isTypeSingle && hasPoints)
                return;
            
            var isHovering = ActiveMap.ActiveMap.IsPointerHovering;
            var selected = EventSystem.current.currentSelectedGameObject;
            
            // Clicks away from the map while something is selected are ignored.
            if (!isHovering && selected != null)
                return;
            
            var pointerCast = ActionMapContainer.Instance.GetMousePointerLocation();
            
            // Requires both a hit location and a surface.
            if (pointerCast is not { location: {} location, surface: not null })
                return;

            location.Altitude += 1;

            // The first point is stored twice for polygons, giving the ring its closing duplicate.
            if (_editTool.GeometryPositionCount == 0)
            {
                _editTool.AddCoordinateToFeature(location);
            
                if (_geometryType == DynamicFeatureGeometryType.Polygon)
                    _editTool.AddCoordinateToFeature(location);

                _editTool.CurrentIndex = 0;
            }
            else
            {
                // Later points are inserted after the current vertex, so each new point follows
                // the selected one.
                _editTool.CurrentIndex += 1;
                _editTool.InsertCoordinateIntoFeature(location);
            }
            
            BuildGeometryVisualizer();

            // Skips the selection and sound if no visual exists at the new index.
            if (_pointVisuals.Count <= _editTool.CurrentIndex) 
                return;
            
            SelectNewObjectAsync(_pointVisuals[_editTool.CurrentIndex].gameObject, _disposeSource.Token).Forget();
            
            var placementPos = ActiveMap.ActiveMap.Current!.TransformLatLonAltToWorldPoint((LatLonAlt)location);
            StaticAudioClipLookup.Instance.PlayClip(AudioClipType.PlaceUiElement, placementPos);
        }

        /// <summary>
        /// Deletes the current target only while the pointer is over the map or that target is
        /// itself selected.
        /// </summary>
        private void OnDeleteInvoked(InputActionPhase phase)
        {
            if (phase != InputActionPhase.Performed || _currentTarget == null)
                return;

            var isHovering = ActiveMap.ActiveMap.IsPointerHovering;
            var selected = EventSystem.current.currentSelectedGameObject;
            var targetMatch = selected == _currentTarget.gameObject;
            
            if (!isHovering && !targetMatch)
                return;
            
            DeleteLogic(_currentTarget);
        }

        /// <summary>
        /// Removes one vertex. It is throttled by the cooldown and refuses to remove the last point
        /// of a Point geometry.
        /// </summary>
        private void DeleteLogic(GeometryEntryVisualizer point)
        {
            if (_inCooldown)
                return;
                    
            var deletionLimit = _geometryType switch
            {
                DynamicFeatureGeometryType.Point => 1,
                DynamicFeatureGeometryType.Line => 0,
                DynamicFeatureGeometryType.Polygon => 0,
                _ => throw new ArgumentOutOfRangeException()
            };
                    
            // A Point geometry with 1 visual gives 1 <= 1, so it is kept. Lines and polygons
            // return here only when they have no visuals.
            if(_pointVisuals.Count <= deletionLimit)
                return;
                    
            var index = _pointVisuals.IndexOf(point);
                    
            if(index < 0)
                return;
                    
            // The position is captured before the rebuild, which may return this visual to the
            // pool. The delete sound uses it.
            var pos = point.transform.position;
            _editTool.CurrentIndex = index;
            _editTool.RemoveCoordinateFromFeature();
                    
            // A polygon left with a single stored position is emptied. For example, deleting the
            // only vertex of [A,A] first leaves [A], and this removes it too.
            if (_geometryType == DynamicFeatureGeometryType.Polygon && _editTool.GeometryPositionCount == 1)
            {
                _editTool.CurrentIndex = 0;
                _editTool.RemoveCoordinateFromFeature();
            }
                    
            BuildGeometryVisualizer();
            // Moves the selection to the vertex before the deleted one. For index 0 the setter
            // clamps the -1 to 0, so the new first vertex is selected.
            _editTool.CurrentIndex -= 1;

            if (_pointVisuals.Count > _editTool.CurrentIndex)
            {
                SelectNewObjectAsync(_pointVisuals[_editTool.CurrentIndex].gameObject, _disposeSource.Token).Forget();
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.DeleteUiElement, pos);
            }
                    
            _inCooldown = true;
            ResetCooldown(_disposeSource.Token).Forget();
        }
        
        /// <summary>
        /// The input actions stay subscribed until this runs. Cancelling the token stops deferred
        /// selections and cooldown resets.
        /// </summary>
        public void Dispose()
        {
            _editTool.Dispose();
            
            OnKill?.Invoke(this);
            OnKill = null;
            
            OnSelectedNodeLocationChanged = null;
            
            _pointVisuals.Clear();
            _midpointVisuals.Clear();
            
            _disposeSource.Cancel();
            
            _actions.PointerClickInvoked -= OnInputPointerClick;
            _stack.DeleteInvoked -= OnDeleteInvoked;
            
            ActionMapContainer.Instance.SetLocatableActionState(false);
        }
    }
}
