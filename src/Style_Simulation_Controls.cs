/*
 * Names the StyleEntry classes for the simulation's play, pause, stop and refresh controls, one
 * static field per control.
 */
using UnityEngine.UIElements;

public class Style_Simulation_Controls {

	/// <summary>
	/// Entries are listed in alphabetical order of class name.
	/// </summary>
	public static StyleEntry Simulation_controlsPause = new StyleEntry { Class = "simulation_controls-pause" }; 
	public static StyleEntry Simulation_controlsPlay = new StyleEntry { Class = "simulation_controls-play" }; 
	public static StyleEntry Simulation_controlsRefresh = new StyleEntry { Class = "simulation_controls-refresh" }; 
	public static StyleEntry Simulation_controlsStop = new StyleEntry { Class = "simulation_controls-stop" }; 
}
