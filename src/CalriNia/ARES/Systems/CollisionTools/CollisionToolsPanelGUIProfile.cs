/*
 * Profile asset, made from the editor's Create menu, that supplies the hand-collision panel prefab
 * for the collision tools GUI.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.CollisionTools
{
	[CreateAssetMenu(menuName = "CalriNia/ARES/Content Creator/CollisionsTools", fileName = "CollisionToolsGUIProfile")]

	public class CollisionToolsPanelGUIProfile : BaseCalnoDexGUIProfile
	{
		#region Injected fields

		/// <summary>
		/// Prefab reference set on the asset in the inspector.
		/// </summary>
		public HandCollisionPanelGUIElement GUIPrefab;
		#endregion Injected fields	
	}
}
