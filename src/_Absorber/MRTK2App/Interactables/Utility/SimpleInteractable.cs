/*
 * A networked interactable that adds nothing to AbsorberNetworkedInteractable.
 */
using _Absorber.MRTK2App.Interactables.Impl;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    public class SimpleInteractable : AbsorberNetworkedInteractable
    {
        
    }
}
