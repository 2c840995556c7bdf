/*
 * Serializable container that holds the collision tools panel's controller type and profile, set
 * in the inspector, and hands both to its base container.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;
using CalriNia.ARES.Systems.CollisionTools;

namespace CalriNia.ARES.Systems.CollisionTools
{
	[Serializable]
	public class CollisionToolsPanelGUIContainer : BaseCalnoDexGUIContainer
	{
		#region Injected fields

		/// <summary>
		/// The Implements attribute limits the selectable controller type to classes implementing
		/// ICollisionToolsPanelGUIController, with no grouping in the picker.
		/// </summary>
		[SerializeField]
		[Implements(typeof(ICollisionToolsPanelGUIController), TypeGrouping.None)]
		private Microsoft.MixedReality.Toolkit.Utilities.SystemType _GUIController;

		[SerializeField]
		private CollisionToolsPanelGUIProfile _GUIProfile;
		public CollisionToolsPanelGUIProfile GUIProfile => _GUIProfile;

		#endregion Injected fields

		public override void PassParametersToParentClassContainer()
		{
			// This copies the panel-specific serialized values into the base container's fields.
			base._GUIController = _GUIController;
			base._GUIProfile = _GUIProfile;
		}
	}
}
