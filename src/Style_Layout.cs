/*
 * Declares the Style_Layout class with no members, so it carries no style entries.
 */
using UnityEngine;

public class Style_Layout
{
}
