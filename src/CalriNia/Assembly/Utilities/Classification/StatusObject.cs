using UnityEngine;

namespace CalriNia.Assembly.Utilities.Classification
{
    /// <summary>
    /// Represents a substructure (usually a distinct <see cref="GameObject"/>) that is to bee monitored, as to whether it has been correctly assembled/installed and made up.
    /// </summary>
    public class StatusObject : MonoBehaviour
    {
    }
}
