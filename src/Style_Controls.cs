/*
 * Gathers seven small style classes for basic controls in one file: checkbox, control, slider,
 * dropdown input, search bar, text and toggle. Each class holds public static StyleEntry fields
 * that set only Class. The same string can occur in several classes, such as text-control-root in
 * both Style_SearchBar and Style_Text, or readonly in Style_Text and Style_ToggleControl. The
 * runtime sets each class's static fields no later than the first read of any of them.
 */
using UnityEngine;

public class Style_Checkbox
{
	public static StyleEntry CheckboxRoot = new StyleEntry
	{
		Class = "checkbox-root",
	};
}

public class Style_Control
{
	public static StyleEntry ControlRoot = new StyleEntry
	{
		Class = "control-root",
	};
}

public class Style_Slider
{
	/// <summary>
	/// The default-unset string also appears in Style_Label and Style_SplitPanel. This entry is a
	/// separate instance from those.
	/// </summary>
	public static StyleEntry DefaultUnset = new StyleEntry
	{
		Class = "default-unset",
	};

	public static StyleEntry SliderControlRoot = new StyleEntry
	{
		Class = "slider-control-root",
	};

	public static StyleEntry Track = new StyleEntry
	{
		Class = "track",
	};

	public static StyleEntry Dragger = new StyleEntry
	{
		Class = "dragger",
	};
}

public class Style_DropdownInput
{
	public static StyleEntry DropdownControlRoot = new StyleEntry
	{
		Class = "dropdown-control-root",
	};

	public static StyleEntry Arrow = new StyleEntry
	{
		Class = "arrow",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};
}

public class Style_SearchBar
{
	public static StyleEntry SearchBarRoot = new StyleEntry
	{
		Class = "search-bar-root",
	};

	public static StyleEntry TextControlRoot = new StyleEntry
	{
		Class = "text-control-root",
	};

	public static StyleEntry Button = new StyleEntry
	{
		Class = "button",
	};
}

public class Style_Text
{
	public static StyleEntry TextControlRoot = new StyleEntry
	{
		Class = "text-control-root",
	};

	public static StyleEntry Readonly = new StyleEntry
	{
		Class = "readonly",
	};

	public static StyleEntry Paragraph = new StyleEntry
	{
		Class = "paragraph",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};

	public static StyleEntry LabelRoot = new StyleEntry
	{
		Class = "label-root",
	};
}

public class Style_ToggleControl
{
	public static StyleEntry ToggleControlRoot = new StyleEntry
	{
		Class = "toggle-control-root",
	};

	public static StyleEntry Readonly = new StyleEntry
	{
		Class = "readonly",
	};

	public static StyleEntry Dragger = new StyleEntry
	{
		Class = "dragger",
	};
}
