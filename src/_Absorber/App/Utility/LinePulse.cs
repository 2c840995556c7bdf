/*
 * Animates a pulse along a LineRenderer by scrolling the texture of a private copy of its
 * material. Init must run first to make that copy. Update then advances a texture offset by Speed
 * each frame, in reverse when ReversedDirection is set, and tiles the texture along the line.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.Region.Component;
using JobIt.Runtime.Impl;
using Unity.Collections;
using UnityEngine;

namespace _Absorber.App.Utility{
    public class LinePulse : LinePulseBase
    {
        [SerializeField] private LineRenderer _line;
        public bool ReversedDirection = false;
        public float Speed = 1f;
        public float Scale = 1f; 

        private float _offsetTimer;
        private Material _matInstance;
        private bool _init = false;
        private float _xScale = 0f;
        
        private Vector3[] _points = Array.Empty<Vector3>();

        /// <summary>
        /// Falls back to a LineRenderer on this object when none is assigned, and gives the line
        /// its own material so scrolling does not touch the shared one.
        /// </summary>
        public override void Init()
        {
            if(_line == null)
            {
                _line = GetComponent<LineRenderer>();
            }
            
            _matInstance = new Material(_line.material);
            _line.material = _matInstance;
            _init = true;
        }
        
        public new void Update()
        {
            // Does nothing until Init has run, the base isRunning flag is set, and the line has
            // points.
            if (!_init || _line == null || !isRunning || _line.positionCount <= 0)
                return;

            int direction = ReversedDirection ? -1:1;
            _offsetTimer += Time.deltaTime * Speed * direction;
            // C# % keeps the sign of the left side, so forward offsets wrap within [0, 1) and
            // reversed ones within (-1, 0]; 1.3 becomes 0.3.
            _offsetTimer %=  direction;

            if (_points.Length != _line.positionCount)
            {
                _points = new Vector3[_line.positionCount];
            }
            
            if (_xScale == 0f)
            {
                _line.GetPositions(_points);
                // Tiling is the CalculateTotalLength result times Scale over widthMultiplier,
                // computed only while _xScale is still 0. A result of 10 with Scale 1 and a width
                // multiplier of 0.5 gives 20.
                _xScale = LineFeatureObjectVisualizer.CalculateTotalLength(_points) * Scale / _line.widthMultiplier;   
            }

            _matInstance.mainTextureScale = new Vector2(_xScale, 1);
            _matInstance.mainTextureOffset = new Vector2(_offsetTimer, 1);
        }
    }
}
