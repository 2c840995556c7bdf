using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    /// <summary>
    /// Base class to override for custom service options.
    /// </summary>
    public abstract class BaseServiceOption : ScriptableObject
    {
        [Tooltip("Set icon for this option")]
        public Texture2D Icon;
        
        /// <summary>
        /// Defaults to true, so new option assets are active unless unchecked.
        /// </summary>
        [Tooltip("(De)Activate the instantiation of this tool")]
        public bool Active = true;
    }
}
