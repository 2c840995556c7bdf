/*
 * Meets the controller interface with no behaviour: every lifecycle method is empty and
 * RuntimeOnly has no initializer, so it reads false.
 */
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar
{
	[UsedImplicitly]
	public class MeasuringToolController : IUlinkController
	{
		#region Properties

		public bool RuntimeOnly { get; }

		#endregion

		#region Lifecycle

		public void OnSerialize(VisualElement element) { }

		public void Bind() { }

		public void Unbind() { }

		#endregion
	}
}
