using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Tools.Scanning;
using CalriNia.Assembly.Tools.Wiping;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using UnityEngine;

namespace CalriNia.Assembly.Core.Definitions
{
    /// <summary>
    /// Serializable container for one assembly's scene references, part lists, tools, sounds and
    /// prefabs.
    /// </summary>
    [Serializable]
    public class AssemblyConfigInfo
    {
        /// <summary>
        /// The full filename of the Assembly specific configuration file, located in the associate assembly's directory.
        /// </summary>
        public string FileName;

        /// <summary>
        /// The version number of the config file, that matches the application's version number in which it was created.
        /// </summary>
        public string VersionNumber;

        /// <summary>
        /// The root gameObject of the assembly object.
        /// </summary>
        [Header("References")]
        public Transform RootObject;

        /// <summary>
        /// The audio source of the sound assets to be used for all states except multi-part interaction..
        /// </summary>
        public AudioSource AudioSource;

        /// <summary>
        /// The feature used for matching (depth, positional) the original visual with the created virtual object.
        /// </summary>
        public ObjectVisualizer ObjectVisualizer;

        /// <summary>
        /// A list of rigid parts that the associate assembly must have to be defined completely.
        /// </summary>
        [Header("Rigid Part Data")]
        public List<RigidPart> RigidParts;

        /// <summary>
        /// A list of rigid counterparts that will be the parents of the rigid parts.
        /// </summary>
        public List<RigidCounterPart> RigidCounterParts;

        /// <summary>
        /// A list of screw counterparts the associate assembly must have to be defined completely.
        /// </summary>
        [Header("Screw Data")]
        public List<ScrewCounterPart> ScrewCounterParts;

        /// <summary>
        /// A list of screws the associate assembly must have to be defined completely.
        /// </summary>
        public List<Screw> Screws;

        /// <summary>
        /// A list of screw boxes that may exist with the assembly referenced on this config instance.
        /// </summary>
        public List<ScrewBox> ScrewBoxes;

        /// <summary>
        /// A list of virtual attachable data belonging to this assembly object.
        /// </summary>
        [Header("Virtual Attachable Data")]
        public List<VirtualAttachable> VirtualAttachables;

        /// <summary>
        /// A list of the virtual attachable CounterParts belonging to this assembly object. This is a convenience property that is based on the list of VirtualAttachables.
        /// </summary>
        public List<VirtualAttachableCounterPart> VirtualAttachableCounterParts
        {
            get
            {
                // Returns null rather than an empty list when there are no virtual attachables, so
                // callers must check for null.
                if (!VirtualAttachables.Any())
                {
                    return null;
                }

                // Builds a new list on every access, one counterpart per attachable in the same
                // order. Shared counterparts appear more than once.
                return VirtualAttachables.Select(x => x.OriginalCounterPart as VirtualAttachableCounterPart).ToList();
            }
        }

        /// <summary>
        /// A list of the available screwdrivers that may be used for screw parts in the assembly associated with this config instance.
        /// </summary>
        [Header("Tools")]
        public List<ScrewDriver> ScrewDrivers;
        /// <summary>
        /// A list of the available device scanners that may be used for scan parts in the assembly associated with this config instance.
        /// </summary>
        public List<Scanner> Scanner;
        /// <summary>
        /// A list of the available cleaning rags that may be used for wipe parts in the assembly associated with this config instance.
        /// </summary>
        public List<CleaningRag> CleaningRags;
        /// <summary>
        /// A list of further tools that may be used for steps in the assembly associated with this config instance.
        /// </summary>
        public List<Tools.ToolBase> Tools;

        /// <summary>
        /// A list of handles and presses. The handles must be held for a certain period of time to change their state and press respectively.
        /// </summary>
        [Header("Kinematic Objects")]
        public List<KinematicObject> KinematicObjects;
        
        /// <summary>
        /// A dictionary holding all counter parts and their assigned clones.
        /// </summary>
        [Obsolete("As the new version has RigidCounterParts, this should no longer be used from version 2023.0.0.0 onwards!")]
        public Dictionary<CustomGrabber, Transform> ClonesOfGrabbables { get; internal set; }

        /// <summary>
        /// The audio clip to be played, when a focusable object in the viewport is grabbed.
        /// </summary>
        [Header("Sounds")]
        public AudioClip OnGrabSound;

        /// <summary>
        /// The audio clip to be played, when the currently held focusable object has been released successfully from the players hands.
        /// </summary>
        public AudioClip OnGrabReleaseSound;

        /// <summary>
        /// The audio clip to be played for the duration of a screw's animation.
        /// </summary>
        public AudioClip OnScrewingSound;

        [Header("Prefabs")]
        public GameObject ToolTipPrefab;
        public GameObject ColliderPrefab;
        public GameObject TableLockPrefab;

        /// <summary>
        /// One prefab per modular step kind: snap spot, visual check, scan spot, wipe area, media
        /// info and kinematic interaction.
        /// </summary>
        [Header("Modular Step Prefabs")]
        public GameObject SnapSpotPrefab;
        public GameObject VisualCheckPrefab;
        public GameObject ScanSpotPrefab;
        public GameObject WipeAreaPrefab;
        public GameObject MediaInfoPrefab;
        public GameObject KinematicInteractionPrefab;
    }
}
