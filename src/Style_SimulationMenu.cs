/*
 * Holds six style entries for the simulation menu: its root, a button root, and the play, pause,
 * stop and refresh classes.
 */
using UnityEngine;

public class Style_SimulationMenu
{
	public static StyleEntry SimulationMenuRoot = new StyleEntry
	{
		Class = "simulation-menu-root",
	};

	public static StyleEntry ButtonRoot = new StyleEntry
	{
		Class = "button-root",
	};

	public static StyleEntry Play = new StyleEntry
	{
		Class = "play",
	};

	public static StyleEntry Pause = new StyleEntry
	{
		Class = "pause",
	};

	public static StyleEntry Stop = new StyleEntry
	{
		Class = "stop",
	};

	public static StyleEntry Refresh = new StyleEntry
	{
		Class = "refresh",
	};
}
