/*
 * Holds the Android manifest permission names for Bluetooth scanning, advertising and
 * administration, Wi-Fi and network state changes, and internet access, as string constants on a
 * Unity component whose Awake method has an empty body.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class AbsorberAndroidPermissionLoader : SerializedMonoBehaviour
    {
        /// <summary>
        /// Each value is the full platform permission identifier, in the form Android expects when
        /// asked whether a permission is granted or when requesting one.
        /// </summary>
        const string androidBluetoothScanPermission = "android.permission.BLUETOOTH_SCAN";
        const string androidBluetoothAdminPermission = "android.permission.BLUETOOTH_ADMIN";
        const string androidBluetoothPermission = "android.permission.BLUETOOTH";
        const string androidBluetoothAdvertisePermission = "android.permission.BLUETOOTH_ADVERTISE";
        const string androidNetworkPermission = "android.permission.ACCESS_WIFI_STATE";
        const string androidNetworkChangeWifiPermission = "android.permission.CHANGE_WIFI_STATE";
        const string androidNetworkChangePermission = "android.permission.CHANGE_NETWORK_STATE";
        const string androidInternetPermission = "android.permission.INTERNET";
        const string androidAccessNetworkPermission = "android.permission.ACCESS_NETWORK_STATE";

        private void Awake()
        {
        }
    }
}
