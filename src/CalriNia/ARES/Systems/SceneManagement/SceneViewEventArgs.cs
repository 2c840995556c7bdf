/*
 * Event data that carries a single GameObject for scene view events.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneViewEventArgs : EventArgs
    {
        public GameObject GameObject;
    }
}
