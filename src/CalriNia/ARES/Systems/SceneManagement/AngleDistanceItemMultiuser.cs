using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// An angle-and-distance measurement as it is sent to the other users of a session.
    /// </summary>
    [Serializable]
    public class AngleDistanceItemMultiuser : AngleItemMultiuser
    {
    }
}
