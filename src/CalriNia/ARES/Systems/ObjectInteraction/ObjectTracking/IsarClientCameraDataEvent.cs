/*
 * Defines the frame payload, an image texture with its camera metadata, and a serializable
 * UnityEvent that carries it to listeners.
 */
using CalriNia.Isar;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class IsarClientCameraData
    {
        public Texture2D ImageTexture;
        public IsarClientCamera.Metadata Metadata;
    }

    [System.Serializable]
    public class IsarClientCameraDataEvent : UnityEvent<IsarClientCameraData>
    {
    }
}
