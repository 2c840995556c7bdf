using System;
using Ulink.Runtime;            // IUlinkController
using UnityEngine.UIElements;   // VisualElement
using Object = UnityEngine.Object;

namespace _Absorber.AppUI.UIBuilder._Abstract
{
    /// <summary>
    /// Abstract builder that constructs a VisualElement and binds a ULink controller to it.
    /// Concrete types may override <see cref="CreateController()"/> to supply the controller.
    /// </summary>
    public abstract class UIControllerBuilder : UIElementBuilder
    {
        #region Serialized properties
        
        [Sirenix.Serialization.OdinSerialize] private IUlinkController _controller;

        #endregion
        
        #region Properties

        private IUlinkController CurrentController { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Creates <see cref="IUlinkController"/> from <see cref="_controller"/>.
        /// </summary>
        /// <returns>A new <see cref="IUlinkController"/> of the same type as <see cref="_controller"/>, or null if none is assigned.</returns>
        protected virtual IUlinkController CreateController()
        {
            // Makes a fresh instance of the assigned controller's type through its parameterless
            // constructor, so every built element gets its own controller and the serialized one
            // is only a template; the type must have such a constructor.
            return _controller != null ? (IUlinkController)Activator.CreateInstance(_controller.GetType()) : null;
        }

        /// <summary>
        /// Sealed so subclasses cannot skip binding; the throw below is caught and logged by Build,
        /// leaving an element with no controller.
        /// </summary>
        protected sealed override void SetLogic(VisualElement root)
        {
            base.SetLogic(root);
            CurrentController = CreateController();
            
            if (CurrentController == null) throw new NullReferenceException($"No {nameof(IUlinkController)} was assigned to component {name}");
            
            CurrentController.Initialize(root);
            // Stores the controller on the element so code holding only the element can find it.
            root.userData = CurrentController;
        }

        #endregion
    }
}
