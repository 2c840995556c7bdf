using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar
{
	[UsedImplicitly]
	public class MicrophoneController : IconToggleControllerBase
	{
		#region Lifecycle

		/// <summary>
		/// Sends the current state once on bind so the microphone matches the toggle.
		/// </summary>
		public override void Bind()
		{
			base.Bind();

			// Sends the microphone start/stop signal based on the current state of the toggle.
			Signal.Send(Element.value ? StreamId.DataStream.UnmuteMicrophone : StreamId.DataStream.MuteMicrophone);
		}

		#endregion


		protected override void OnStateChanged(bool isOn)
			=> Signal.Send(isOn ? StreamId.DataStream.UnmuteMicrophone : StreamId.DataStream.MuteMicrophone);
	}
}
