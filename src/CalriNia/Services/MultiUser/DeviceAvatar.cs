/*
 * Pairs an avatar prefab with the DeviceModel value it serves; Supports passes both to
 * EnumUtil.IsFlagSet.
 */
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using System;
using UnityEngine;
using UtilityBox;

namespace CalriNia.Services.MultiUser
{
    [System.Serializable]
    public class DeviceAvatar
    {
        public DeviceModel Platforms;
        public GameObject Avatar;

        public bool Supports(DeviceModel deviceModel)
        {
            return EnumUtil.IsFlagSet(Platforms, deviceModel);
        }
    }

}
