namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Which scrollbars are active. ScrollableList compares two of these to detect changes between
    /// layout passes.
    /// </summary>
    public struct ScrollbarState
    {
        public bool IsHorizontalbarActive;
        public bool IsRelativeVerticalbarActive;
        public bool IsAbsoluteVerticalbarActive;


        /// <summary>
        /// Equal only to another boxed ScrollbarState with all three flags matching.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ScrollbarState)
            {
                ScrollbarState obj2 = (ScrollbarState)obj;
                if (IsHorizontalbarActive == obj2.IsHorizontalbarActive && IsRelativeVerticalbarActive == obj2.IsRelativeVerticalbarActive)
                {
                    return IsAbsoluteVerticalbarActive == obj2.IsAbsoluteVerticalbarActive;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same three flags Equals compares, so equal states hash equally.
            int num = -609374049;
            num = num * -1521134295 + IsHorizontalbarActive.GetHashCode();
            num = num * -1521134295 + IsRelativeVerticalbarActive.GetHashCode();
            return num * -1521134295 + IsAbsoluteVerticalbarActive.GetHashCode();
        }

        public static bool operator ==(ScrollbarState obj1, ScrollbarState obj2)
        {
            return obj1.IsHorizontalbarActive == obj2.IsHorizontalbarActive 
                   && obj1.IsRelativeVerticalbarActive == obj2.IsRelativeVerticalbarActive 
                   && obj1.IsAbsoluteVerticalbarActive == obj2.IsAbsoluteVerticalbarActive;
        }

        public static bool operator !=(ScrollbarState obj1, ScrollbarState obj2)
        {
            return obj1.IsHorizontalbarActive != obj2.IsHorizontalbarActive
                   || obj1.IsRelativeVerticalbarActive != obj2.IsRelativeVerticalbarActive
                   || obj1.IsAbsoluteVerticalbarActive != obj2.IsAbsoluteVerticalbarActive;
        }

        /// <summary>
        /// Flips every flag, so the result never equals its input. ScrollableList uses this to
        /// force a rescale.
        /// </summary>
        public static ScrollbarState operator !(ScrollbarState obj1)
        {
            return new ScrollbarState()
            {
                IsAbsoluteVerticalbarActive = !obj1.IsAbsoluteVerticalbarActive,
                IsHorizontalbarActive = !obj1.IsHorizontalbarActive,
                IsRelativeVerticalbarActive = !obj1.IsRelativeVerticalbarActive
            };
        }
    }
}
