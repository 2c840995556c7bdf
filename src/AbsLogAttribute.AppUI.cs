using System;

/// <summary>
/// Attribute to mark classes for logging
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
class AbsLogAttribute: Attribute
{
   /// <summary>
   /// The category name defaults to an empty string when omitted.
   /// </summary>
   public AbsLogAttribute(string categoryName = "")
   {
   }
}
