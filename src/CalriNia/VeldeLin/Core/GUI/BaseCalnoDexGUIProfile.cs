/*
 * Empty ScriptableObject base for profile assets passed to GUI controller constructors.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Core.GUI
{
    public class BaseCalnoDexGUIProfile : ScriptableObject
    {
        
    }
}
