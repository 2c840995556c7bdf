using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Hierarchy
{
	/// <summary>
	/// Data fields for a <see cref="TabHeaderButtonHandler"/>.
	/// </summary>
	[System.Serializable]
	public class TabDataContainer
	{
		/// <summary>
		/// The <see cref="UnityEvent"/> which will be Invoked when the tab is selected.
		/// </summary>
		[Tooltip("This UnityEvent will be Invoked, when the tab is selected.")]
		public UnityEvent TabSelected;

		/// <summary>
		/// The <see cref="UnityEvent"/> which will be Invoked when the tab is deselected.
		/// </summary>
		[Tooltip("This UnityEvent will be Invoked, when the tab is deselected.")]
		public UnityEvent TabDeselected;

		/// <summary>
		/// The Icon to be shown on this tab.
		/// </summary>
		public Sprite Icon;
		/// <summary>
		/// The <see cref="LocalizedString"/> which will be shown on the tab.
		/// </summary>
		public LocalizedString LocalizedString;

		/// <summary>
		/// Whether or not this tab should support Data Binding via the <see cref="BindingPath"/>.
		/// </summary>
		/// <remarks>
		/// If the <see cref="BindingPath"/> is not empty, the state of this Tab will be bound to that property 
		/// of the TabBinderComponent.
		/// </remarks>
		[Tooltip("Set to true, to be able to specify a binding path and use Data Binding.")]
		public bool IsBindable;

		/// <summary>
		/// The Binding for this header tab. It will be resolved if it the <see cref="IsBindable"/> is on.
		/// </summary>
		/// <seealso cref="TabBinderComponent"/>
		[Tooltip("Binding for this header tab.")]
		public BindingPath BindingPath;
		
		/// <summary>
		/// Serialized along with the rest of the container, so it is assigned per tab in the
		/// inspector. It sits next to BindingPath, which is resolved only when IsBindable is on.
		/// </summary>
		public AresToggleBinder AresToggleBinder;

		/// <summary>
		/// If set to true, the AresTab will be disabled, if its Handler is being disabled.
		/// </summary>
		[Tooltip("Set to true, to disable the Tab if its Handler is being disabled.")]
		public bool DisableOnHandlerBeingDisabled = false;
	}
}
