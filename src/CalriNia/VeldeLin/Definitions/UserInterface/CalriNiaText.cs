/*
 * Subclass of TextMeshPro that adds no members of its own.
 */
using TMPro;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class CalriNiaText : TextMeshPro
    {
    }
}
