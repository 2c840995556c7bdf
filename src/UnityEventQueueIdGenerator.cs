/*
 * On Start, passes a fixed text payload to UnityEventQueueSystem.GenerateEventIdForPayload and
 * prints the returned id.
 */
using UnityEngine;

public class UnityEventQueueIdGenerator : MonoBehaviour
{
   
    private void Start()
    {
        GenerateEventId("YOUR EVENT ID COULD BE HERE");
    }
    
    string GenerateEventId(string eventId)
    {
        var id = UnityEventQueueSystem.GenerateEventIdForPayload(eventId);
         print(id);
         
         return id;
    }

  
}
