/*
 * Records which of three scrollbars are active, and is used by ScrollableList to decide when to
 * rescale. Equality, inequality and hashing all use the three flags. The ! operator flips every
 * flag, producing a state that differs from its input in each field, which the list uses to force
 * the next rescale.
 */
namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public struct ScrollbarState
    {
        public bool IsHorizontalbarActive;
        public bool IsRelativeVerticalbarActive;
        public bool IsAbsoluteVerticalbarActive;


        /// <summary>
        /// A boxed value equals another ScrollbarState only when all three flags match; any other
        /// type or null gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ScrollbarState)
            {
                ScrollbarState other = (ScrollbarState)obj;
                if (IsHorizontalbarActive == other.IsHorizontalbarActive && IsRelativeVerticalbarActive == other.IsRelativeVerticalbarActive)
                {
                    return IsAbsoluteVerticalbarActive == other.IsAbsoluteVerticalbarActive;
                }
            }
            return false;
        }

        /// <summary>
        /// Combines the three flag hashes in a fixed order, so equal states hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -609374049;
            hashCode = hashCode * -1521134295 + IsHorizontalbarActive.GetHashCode();
            hashCode = hashCode * -1521134295 + IsRelativeVerticalbarActive.GetHashCode();
            return hashCode * -1521134295 + IsAbsoluteVerticalbarActive.GetHashCode();
        }

        public static bool operator ==(ScrollbarState left, ScrollbarState right)
        {
            return left.IsHorizontalbarActive == right.IsHorizontalbarActive 
                   && left.IsRelativeVerticalbarActive == right.IsRelativeVerticalbarActive 
                   && left.IsAbsoluteVerticalbarActive == right.IsAbsoluteVerticalbarActive;
        }

        public static bool operator !=(ScrollbarState left, ScrollbarState right)
        {
            return left.IsHorizontalbarActive != right.IsHorizontalbarActive
                   || left.IsRelativeVerticalbarActive != right.IsRelativeVerticalbarActive
                   || left.IsAbsoluteVerticalbarActive != right.IsAbsoluteVerticalbarActive;
        }

        /// <summary>
        /// Flipping every flag guarantees that both == and Equals report the result as different
        /// from the input.
        /// </summary>
        public static ScrollbarState operator !(ScrollbarState state)
        {
            return new ScrollbarState()
            {
                IsAbsoluteVerticalbarActive = !state.IsAbsoluteVerticalbarActive,
                IsHorizontalbarActive = !state.IsHorizontalbarActive,
                IsRelativeVerticalbarActive = !state.IsRelativeVerticalbarActive
            };
        }
    }
}
