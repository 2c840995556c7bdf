/*
 * Tracks the nearest free screw counterpart in the same group around a screw, highlights it,
 * raises an event and draws a guide line to it. Init must run first to create the line drawer.
 * StartLooking sets the screw, the radius and a new look id, and the owner's per-frame Update call
 * does the search. StopLookingAsync ends the search one frame later unless StartLooking ran in
 * between. The last candidate stays in _possibleCounterPart after a stop, so a later StartLooking
 * highlights it again.
 */
using System;
using System.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using UnityEngine;

namespace CalriNia.Assembly.Tools.ScrewDriver
{
    internal class ScrewCounterPartFinder
    {
        /// <summary>
        /// Raised in every Update frame that has a candidate, not only when the candidate changes.
        /// </summary>
        internal event EventHandler<ScrewCounterPart> OnPossibleCounterPartFound;

        private Screw _screw;
        private ScrewCounterPart _possibleCounterPart;
        private float _radius;

        private LineDrawer _lineDrawer;
        private bool _isLooking;
        /// <summary>
        /// Each StartLooking increments this, so a pending StopLookingAsync can tell that a newer
        /// search has started.
        /// </summary>
        private int _lookId;

        internal void Init()
        {
            _lineDrawer = new LineDrawer();
        }

        internal void StartLooking(Screw screw, float radius, Color? color = null)
        {
            _lineDrawer.InitLines(1, color);
            _lookId++;
            _screw = screw;
            _radius = radius;
            _isLooking = true;

            if (_screw != null && !_screw.IsTrainingMode && _possibleCounterPart != null)
            {
                _possibleCounterPart.Highlight();
            }
        }

        internal async void StopLookingAsync()
        {
            int lookId = _lookId;
            // Yields one frame. If StartLooking ran in the meantime, the ids differ and the stop
            // is dropped, so the new search keeps running.
            await Task.Yield();

            if (lookId != _lookId)
            {
                return;
            }

            _isLooking = false;

            if (_screw != null && !_screw.IsTrainingMode && _possibleCounterPart != null)
            {
                _possibleCounterPart.UnHighlight(true);
            }

            _lineDrawer?.Cleanup();
        }

        internal void SetLineColor(Color color)
        {
            _lineDrawer.OverWriteColors(color);
        }

        internal void Update()
        {
            if (_isLooking)
            {
                Collider[] colliders = Physics.OverlapSphere(_screw.transform.position, _radius);

                float smallestDistance = 0;
                ScrewCounterPart nextScrewCounterPart = null;

                foreach (Collider collider in colliders)
                {
                    // get suitable counterPart
                    var counterPart = collider.GetComponent<ScrewCounterPart>();
                    if (counterPart != null && counterPart.GroupID == _screw.GroupID)
                    {
                        // obtain distance
                        if (!counterPart.HasScrew)
                        {
                            // The squared distance avoids a square root and keeps the same order:
                            // 0.04 beats 0.09, just as 0.2 m beats 0.3 m.
                            float currentDistance = (collider.gameObject.transform.position - _screw.transform.position).sqrMagnitude;

                            // The null check makes the first match win, whatever the starting
                            // value of 0 in smallestDistance.
                            if (nextScrewCounterPart is null || currentDistance < smallestDistance)
                            {
                                nextScrewCounterPart = counterPart;
                                smallestDistance = currentDistance;
                            }
                        }
                    }
                }

                if (nextScrewCounterPart != null)
                {
                    // new counter part found

                    if (_screw != null && !_screw.IsTrainingMode && _possibleCounterPart != nextScrewCounterPart)
                    {
                        nextScrewCounterPart.Highlight();

                        if (_possibleCounterPart != null)
                        {
                            _possibleCounterPart.UnHighlight(true);
                        }
                    }

                    _possibleCounterPart = nextScrewCounterPart; // so the ScrewCounterPartFinder can be reusable

                    OnPossibleCounterPartFound?.Invoke(this, _possibleCounterPart);

                    // On Easy difficulty, a nearest candidate that is not the correct one gets no
                    // guide line, although the event above has already fired.
                    if (_screw.CorrectCounterpart != _possibleCounterPart && _screw.Difficulty == CalriNia.Assembly.Core.Definitions.TrainingDifficulty.Easy)
                    {
                        _lineDrawer.HideLines();
                        return;
                    }

                    var start = _screw.transform.position;
                    var end = _possibleCounterPart.transform.position;

                    _lineDrawer.DrawLinesBetweenColliders(start, end);
                }
                else if (_possibleCounterPart)
                {
                    // With nothing in range, the line is hidden but the previous candidate and its
                    // highlight are kept.
                    _lineDrawer.HideLines();
                }
            }
        }
    }
}
