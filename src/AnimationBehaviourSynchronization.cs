using UnityEngine;


/// <summary>
/// Component with no logic of its own; both Unity callbacks are empty.
/// </summary>
public class AnimationBehaviourSynchronization : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
