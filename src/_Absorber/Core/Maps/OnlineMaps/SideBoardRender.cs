/*
 * Empty MonoBehaviour marked obsolete; it adds no behaviour to its GameObject.
 */
namespace _Absorber.Core.Maps.OnlineMaps;

[System.Obsolete]
public class SideBoardRender : UnityEngine.MonoBehaviour
{
    
}
