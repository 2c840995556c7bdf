/*
 * Post-import step that prepares the legacy Animation components found under the imported roots.
 * Execute raises Started and collects every Animation in the roots and their children; if there is
 * none, or the first has no default clip, Completed is raised at once. Otherwise each Animation
 * gets an AnimationInfo filled from its states, or from an AnimationClipContainer's ordered clips.
 * Its auto-play is switched off, and it receives an AnimationBehaviour plus a Zenject
 * auto-injecter before Completed is raised. All work is synchronous, and Cancel does nothing.
 */
using CalriNia.ARES.Systems.Tools.ObjectAnimation;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities.InterfaceUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Import.CADImport {
    
    public class
        CalriNiaAnimationSetupPostImportProcedure : ICalriNiaPostImportProcedure
    {
        /// <summary>
        /// This post import procedure should not interrupt the whole import process, since the animation setup
        /// is optional for import of normal models. Animations are completely configurable using
        /// the Unity Inspector or the ExtendedScene json.
        /// </summary>
        public bool ContinueOnFailed => true;

        /// <summary>
        /// Of these events, only Started (from Execute) and Completed (through ShowProgress) are
        /// raised in this class.
        /// </summary>
        public event EventHandler<PostImportProgressUpdate> PostImportProcedureStarted;
        public event EventHandler<PostImportProgressUpdate> PostImportProcedureExecuting;
        public event EventHandler<PostImportProgressUpdate> PostImportProcedureCompleted;
        public event EventHandler<PostImportProgressUpdate> PostImportProcedureFailed;
        public event EventHandler<PostImportProgressUpdate> PostImportProcedureCanceled;

        public void Execute(FileImportEventArgs args)
        {
            // Progress 0 in the Started state; the same args travel with every later update.
            var startingPostImportProgressUpdate = new PostImportProgressUpdate(this,
                "Started", 0f, args, PostImportProgressState.Started);
            PostImportProcedureStarted?.Invoke(this, startingPostImportProgressUpdate);

            InitializeAnimations(args);
        }

        private void InitializeAnimations(FileImportEventArgs args)
        {
            var listAnimations = new List<Animation>();
            // Searches each root and its descendants; inactive objects are skipped, per the
            // GetComponentsInChildren default.
            foreach (var importedGameObject in args.RootGameObjects)
            {
                var animations = importedGameObject.GetComponentsInChildren<Animation>();
                if (animations.Length != 0)
                {
                    listAnimations.AddRange(animations);
                }
            }

            // If there are no animations, or the first one has no default clip, Finished is
            // reported here and processing stops. Otherwise InitializeLegacyAnimations
            // reports Finished at its end.
            if (listAnimations.Count == 0 || !listAnimations[0].clip)
            {
                ShowProgress(PostImportProgressState.Finished, 1f, args);
                return;
            }

            InitializeLegacyAnimations(args, listAnimations);

            return;
        }

        private void InitializeLegacyAnimations(FileImportEventArgs args, List<Animation> animations) {

            // For each Animation the order is fixed: read clips from its states, optionally
            // replace them with the container's order, configure the component, then attach and
            // initialize the behaviour with the finished info.
            for (var i = 0; i < animations.Count; ++i) {
                var animation = animations[i]; 
                var animationInfo = new AnimationInfo {
                    Animation = animation
                };
                GetAnimationClips(animationInfo);
                InitializeAnimationClipContainer(animationInfo);

                InitializeAnimation(animationInfo);

                // The behaviour and the auto-injecter, set to the scene context, are both added to
                // the animated object before Initialize is called.
                var newAnimationBehaviour = animation.gameObject.AddComponent<AnimationBehaviour>();
                animation.gameObject.AddComponent<ZenAutoInjecter>().ContainerSource = ZenAutoInjecter.ContainerSources.SceneContext;

                newAnimationBehaviour .Initialize(animationInfo);
            }
            ShowProgress(PostImportProgressState.Finished, 1f, args);
        }
        
        private void InitializeAnimation(AnimationInfo animationInfo) {
            var animation = animationInfo.Animation;
            // Stops the component from playing when it loads.
            animation.playAutomatically = false;

            var firstClip = animationInfo.FirstClip;

            animation.wrapMode = WrapMode.Default;
        }

        private void InitializeAnimationClipContainer(AnimationInfo animationInfo) {
            // Only a container on the Animation's own object counts, not one on a parent or child.
            var animationClipContainer = animationInfo.Animation.transform.GetComponent<AnimationClipContainer>();

            if (!animationClipContainer) {
                return;
            }

            var animationClipsInRightOrder = animationClipContainer.AnimationClipsInRightOrder;
            // A missing or empty ordered list keeps the clips read from the states.
            if (animationClipsInRightOrder == null || animationClipsInRightOrder.Length == 0) {
                return;
            }
            // Clearing also empties ClipNames, and AddRangeClips does not refill it, so after a
            // replacement ClipNames is empty while Clips holds the container's clips.
            animationInfo.ClearClips();
            animationInfo.AddRangeClips(animationClipsInRightOrder);
        }

        private void GetAnimationClips(AnimationInfo animationInfo)
        {
            var index = 0;

            // Enumerating an Animation yields its AnimationStates. Each clip is set to loop on the
            // clip object itself, so every user of that clip sees the change. ClipIndex ends at
            // the last index, e.g. 2 for three states, or stays -1 when there are none.
            foreach (AnimationState animationState in animationInfo.Animation)
            {
                var animationClip = animationState.clip;
                animationClip.wrapMode = WrapMode.Loop;
                animationInfo.AddClip(animationClip);
                animationInfo.ClipIndex = index;
                ++index;
            }
        }

        private void ShowProgress(PostImportProgressState state, float progressValue,
            FileImportEventArgs args)
        {
            string message = "";
            EventHandler<PostImportProgressUpdate> progressEvent;
            // Only Execute and Finished map to events; any other state builds an update but raises
            // nothing.
            switch (state)
            {
                case PostImportProgressState.Execute:
                    progressEvent = PostImportProcedureExecuting;
                    message = "Execute";
                    break;
                case PostImportProgressState.Finished:
                    progressEvent = PostImportProcedureCompleted;
                    message = "Finished";
                    break;
                default:
                    progressEvent = null;
                    break;
            }

            var update = new PostImportProgressUpdate(this,
                message, progressValue, args, state);

            progressEvent?.Invoke(this, update);
        }

        public void Cancel(FileImportEventArgs args)
        {
        }
    }
    
    /// <summary>
    /// Mutable holder for one Animation and its clips, filled by the post-import procedure and
    /// handed to AnimationBehaviour.Initialize.
    /// </summary>
    public class AnimationInfo {
        /// <summary>
        /// All animation clips from an imported <see cref="Animation"/>
        /// </summary>
        public readonly List<AnimationClip> Clips = new List<AnimationClip>();

        /// <summary>
        /// All animation clip names from an imported <see cref="Animation"/>
        /// </summary>
        public readonly List<String> ClipNames = new List<String>();

        /// <summary>
        /// The first <see cref="AnimationClip"/> from an imported <see cref="Animation"/>
        /// </summary>
        public AnimationClip FirstClip => Clips.FirstOrDefault();

        /// <summary>
        /// Stays -1 until clips are read; GetAnimationClips leaves it at the last clip's index.
        /// </summary>
        public int ClipIndex = -1;

        public Animation Animation;
        
        /// <summary>
        /// Keeps Clips and ClipNames aligned by index.
        /// </summary>
        public void AddClip(AnimationClip clip) {
            Clips.Add(clip);
            ClipNames.Add(clip.name);
        }
        
        /// <summary>
        /// Adds clips only; ClipNames is left untouched.
        /// </summary>
        public void AddRangeClips(AnimationClip[] clips) {
            Clips.AddRange(clips);
        }
        
        public void ClearClips() {
            Clips.Clear();
            ClipNames.Clear();
        }
    }
}
