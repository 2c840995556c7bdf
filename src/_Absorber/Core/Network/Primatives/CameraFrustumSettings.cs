/*
 * Camera view settings that Netcode serializes by copying the struct's raw bytes.
 */
using UnityEngine;
using Unity.Netcode;

namespace _Absorber.Core.Network.Primatives
{
	public readonly record struct CameraFrustumSettings(float Heading, float Tilt, float FieldOfView, float AspectRatio, bool isOn) : INetworkSerializeByMemcpy
	{
	}
}
