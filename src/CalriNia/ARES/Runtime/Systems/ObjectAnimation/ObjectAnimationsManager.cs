/*
 * Keeps the list of registered animation behaviours and which one is focused, and raises events
 * when either changes. Registering into an empty list also focuses the new behaviour. When the
 * focused behaviour is unregistered, focus moves to the first remaining item, or to null if none
 * remain. Focus events fire only when the value actually changes.
 */
using CalriNia.ARES.Systems.Tools.ObjectAnimation;
using ModestTree;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ObjectAnimation
{
    public class ObjectAnimationsManager : SerializedMonoBehaviour
    {
        [SerializeField]
        private List<AnimationBehaviour> _animationBehaviours;
        public event Action OnAnimatedObjectsListChanged;
        public event Action<AnimationBehaviour> OnCurrentAnimationBehaviourChanged;
        private AnimationBehaviour _currentFocusedAnimationBehaviour;

        public AnimationBehaviour CurrentlyFocusedAnimationBehaviour
        {
            get => _currentFocusedAnimationBehaviour;
            set
            {
                // Setting the value already held raises no event.
                if (_currentFocusedAnimationBehaviour != value)
                {
                    _currentFocusedAnimationBehaviour = value;
                    OnCurrentAnimationBehaviourChanged?.Invoke(_currentFocusedAnimationBehaviour);
                }
            }
        }

        public List<AnimationBehaviour> AnimationBehaviours { get { return _animationBehaviours; } private set { _animationBehaviours = value; } }

        public void RegisterAnimationBehaviour(AnimationBehaviour animationBehaviour)
        {
            // if no object is registered, then set this object as the currently open one
            if (AnimationBehaviours.IsEmpty())
                CurrentlyFocusedAnimationBehaviour = animationBehaviour;

            // Focus is set before the add, so OnCurrentAnimationBehaviourChanged fires before
            // OnAnimatedObjectsListChanged. A duplicate is neither added nor announced.
            if (!AnimationBehaviours.Contains(animationBehaviour))
            {
                // keep track of it
                AnimationBehaviours.Add(animationBehaviour);
                OnAnimatedObjectsListChanged?.Invoke();
            }
        }

        public void UnregisterAnimationBehaviour(AnimationBehaviour animationBehaviour)
        {
            if (AnimationBehaviours.Contains(animationBehaviour))
            {
                AnimationBehaviours.Remove(animationBehaviour);
                OnAnimatedObjectsListChanged?.Invoke();
            }

            // This check runs even when the item was not in the list. For example, removing
            // focused A from [A, B] moves focus to B.
            if (CurrentlyFocusedAnimationBehaviour == animationBehaviour) 
            {
				// set the currently open animation behaviour to the first element
				if (_animationBehaviours.IsEmpty()) CurrentlyFocusedAnimationBehaviour = null;
				else CurrentlyFocusedAnimationBehaviour = _animationBehaviours[0];
			}
        }

        public int GetCurrentAnimationBehaviour_Index()
        {
            // Returns -1 when nothing is focused or the focused item is not in the list.
            return _animationBehaviours.IndexOf(CurrentlyFocusedAnimationBehaviour);
        }

        public void SetSelectedAnimationBehaviour(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside the list. The list-changed
            // event is raised even though only the focus changed.
            CurrentlyFocusedAnimationBehaviour = _animationBehaviours[index];
            OnAnimatedObjectsListChanged?.Invoke();
        }
    }
}
