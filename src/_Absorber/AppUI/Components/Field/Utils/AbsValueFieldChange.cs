/*
 * Immutable pair holding a value before and after one change.
 */
using JetBrains.Annotations;

namespace _Absorber.AppUI.Components.Field.Utils;

[PublicAPI]
public readonly record struct AbsValueFieldChange<TValue>
{
	public TValue OldValue { get; init; }

	public TValue NewValue { get; init; }
}
