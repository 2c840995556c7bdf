/*
 * Loads a glTF file from disk with GLTFast and builds its main scene under a new GameObject named
 * after the file, parented to the given scene root. Initialize is async void, so it hands control
 * back to its caller at its first pending await, and the outcome reaches the caller only through
 * the four callbacks. Cancel only raises a flag, which is read once the scene has been
 * instantiated.
 */
using GLTFast;
using GLTFast.Loading;
using GLTFast.Logging;
using GLTFast.Materials;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.Services.CADImportService.GLTF
{
    using System;
    using System.IO;
    
    internal class GltfImportProcess : ICalriNiaImportProcess
    {
        /// <summary>
        /// Set by Cancel. Initialize reads it only once, after loading and instantiation have both
        /// finished.
        /// </summary>
        private bool _canceled = false;
        private GameObject _gltfRoot;

        public void Cancel()
        {
            _canceled = true;
        }
        
        public void Cleanup()
        {
        }

        public async void Initialize([NotNull] Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
            Action<FileImportEventArgs> importCompletedSuccessfully,
            Action<FileImportEventArgs> importProgressUpdated,
            Action<FileImportEventArgs> importFailed,
            Action<FileImportEventArgs> importCanceled)
        {
            string fullSystemPath = fileImportEventArgs.File.FullSystemPath;
            string filename = Path.GetFileNameWithoutExtension(fullSystemPath);
            
            // The root is created and parented before loading starts, so all instantiated nodes
            // sit under one object named after the file without its extension. For example,
            // "C:/m/pump.glb" gives "pump".
            _gltfRoot = new GameObject(filename);
            _gltfRoot.transform.parent = targetSceneRoot;
            
            var gltf = new GltfImport();

            // Unless Load completes at once, the caller's StartImport continues from here, and the
            // rest of this method runs when GLTFast has read the file.
            var success = await gltf.Load(fullSystemPath);
            
            try
            {
                
            
                if (success)
                {
                    // Instantiate scene via GameObjectInstantiator
                    var instantiator = new GameObjectInstantiator(gltf, _gltfRoot.transform, null,
                        new InstantiationSettings { Layer = LayerMask.NameToLayer("ImportLayer") });
                    // success is overwritten with the instantiation result, and the check below
                    // reads that result.
                    success = await gltf.InstantiateMainSceneAsync(instantiator);

                    // For each legacy Animation component the instantiator created, an Animator is
                    // added and the clips are taken off legacy mode, so an Animator can play them
                    // instead of the legacy component.
                    foreach (var animationComponent in _gltfRoot.GetComponentsInChildren<Animation>())
                    {
                        animationComponent.gameObject.AddComponent<Animator>();

                        foreach (AnimationState state in animationComponent)
                        {
                            state.clip.legacy = false;
                        }

                        // Each container gets the whole clip array of the glTF in the order
                        // GetAnimationClips returns it, not just the clips of its own Animation
                        // component.
                        var container = animationComponent.gameObject.AddComponent<AnimationClipContainer>();
                        var animationClips = gltf.GetAnimationClips();
                        foreach (var clip in animationClips)
                        {
                            clip.legacy = false;
                        }
                        container.AnimationClipsInRightOrder = animationClips;
                    }
                    
                    

                    if (success)
                    {
                        // Progress is reported once at 0.8. The value is then set to 1 without a
                        // progress callback, so the final value travels with the canceled or
                        // completed callback.
                        fileImportEventArgs.ImportProgress = 0.8f;
                        importProgressUpdated.Invoke(fileImportEventArgs);
                        // Instantiation success
                        fileImportEventArgs.ImportProgress = 1f;
                        // A cancel that arrived while loading or instantiating takes effect here:
                        // the built hierarchy is destroyed and only the cancel callback fires.
                        if (_canceled)
                        {
                            GameObject.Destroy(_gltfRoot);
                            importCanceled.Invoke(fileImportEventArgs);    
                            return;
                        }
                        
                        // The single wrapper root is handed over as the import result before the
                        // success callback fires.
                        fileImportEventArgs.SetRootGameObjects(new GameObject[] {_gltfRoot});
                        importCompletedSuccessfully.Invoke(fileImportEventArgs);
                    }
                    else
                    {
                        // Instantiation failed
                        importFailed.Invoke(fileImportEventArgs);
                    }
                }
                else
                {
                    // Failed loading
                    importFailed.Invoke(fileImportEventArgs);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from instantiation or animation setup are logged and reported as a
                // failed import.
                Debug.LogException(ex);
                importFailed.Invoke(fileImportEventArgs);
            }
        }
    }
}
