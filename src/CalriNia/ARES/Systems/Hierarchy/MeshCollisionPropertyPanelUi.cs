/*
 * Keeps a one-of-many toggle group in step with the mesh collision visual type held by
 * MeshCollisionVisualMediator. Start sets the starting toggle from the mediator's current type and
 * subscribes in both directions. A user toggle pushes the mapped type into the mediator, and
 * remote, non-hand changes from the mediator move the toggle.
 */
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UtilityBox.MixedReality;
using Zenject;

namespace CalriNia.ARES.Systems.Hierarchy
{
	/// <summary>
	/// Control the MeshCollisionToggleButton, which can change the mesh collision visual of the scanned hand
	/// </summary>
	public class MeshCollisionPropertyPanelUi : MonoBehaviour
	{
		/// <summary>
		/// The array position is the toggle index, so the toggle buttons must be ordered Outline,
		/// OutlinePlus, Intersection.
		/// </summary>
		private readonly CollisionVisualType[] _collisionVisualTypeMappings = new CollisionVisualType[]
			{ CollisionVisualType.Outline, CollisionVisualType.OutlinePlus, CollisionVisualType.Intersection };

		[SerializeField] private SelectOneToggleFromMany _selectOneToggleFromMany;

		[Inject]
		private MeshCollisionVisualMediator _meshCollisionVisualMediator;
		private MultiUserService _multiUserService;

		private void Start()
		{
			_multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
			_meshCollisionVisualMediator.CollisionVisualTypeChanged += CollisionVisualMediator_CollisionVisualChanged;

			_selectOneToggleFromMany.OnToggleChangedEvent += SelectOneToggleFromMany_OnToggleChanged;

			var toggleIndex = GetToggleIndex(_meshCollisionVisualMediator.CurrentMeshCollisionVisualType);
			_selectOneToggleFromMany.Initialize(toggleIndex);
		}

		private void CollisionVisualMediator_CollisionVisualChanged(CollisionVisualType collVisualType, bool isHandMesh, bool isRemoteUser)
		{
			// Only changes that are both from a remote user and not about a hand mesh move the
			// toggle. Every other change leaves the toggle as it is.
			if (!isHandMesh && isRemoteUser)
			{
				var index = GetToggleIndex(collVisualType);
				_selectOneToggleFromMany.SetToToggleState(index);
			}
		}

		private int GetToggleIndex(CollisionVisualType collVisualType)
		{
			// The enum value minus one gives the toggle index. An enum whose integer is 2 selects
			// toggle 1. Integers 0 and 1 both select toggle 0.
			var index = (int)collVisualType;
			
			// If the index is not 0
			if (index - 1 >= 0)
			{
				return index - 1;
			}
			
			// If 0, return default index (0)
			return 0;
		}

		private void SelectOneToggleFromMany_OnToggleChanged(Interactable selectedBtn, int buttonIndex)
		{
			var collVisualType = GetCollisionVisualType(buttonIndex);
			_meshCollisionVisualMediator.SetCollisionVisual(collVisualType, false);
		}

		private CollisionVisualType GetCollisionVisualType(int toggleBtnIndex)
		{
			// buttonIndex must be 0 to 2. Any other value throws IndexOutOfRangeException.
			return _collisionVisualTypeMappings[toggleBtnIndex];
		}
	}
}
