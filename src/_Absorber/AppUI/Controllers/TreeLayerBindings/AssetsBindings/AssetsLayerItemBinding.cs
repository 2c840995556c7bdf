/*
 * Tree item for one locatable that hands its visuals and the locatable to an
 * AssetLayerItemController and passes Bind, Unbind and Dispose on to it. The controller exists
 * only after InitializeInternal and is cleared on Dispose, so Bind or Unbind before initialization
 * or after disposal does nothing.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.AssetsBindings
{
	public class AssetsLayerItemBinding : PooledTreeLayerBindingBase<IconListViewElement>
	{
		private readonly UniversalMapLocatable _owner;

		private AssetLayerItemController _controller;


		public AssetsLayerItemBinding(TreeView view, TreeTraversalTarget parentTarget, UniversalMapLocatable owner)
			: base(view, parentTarget) => _owner = owner;


		#region Lifecycle

		protected override void InitializeInternal()
			=> _controller = new AssetLayerItemController(Visuals, _owner);

		protected override void Bind() => _controller?.Bind();

		protected override void Unbind() => _controller?.Unbind();

		public override void Dispose()
		{
			_controller?.Dispose();
			_controller = null;
		}

		#endregion
	}
}
