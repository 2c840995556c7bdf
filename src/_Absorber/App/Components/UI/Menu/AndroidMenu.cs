/*
 * Holds serialized references to input fields for a device name, host IP address and two more host
 * values, a save button, and a text for the device ID. It also has an unserialized headset and
 * name field; no behaviour is defined here.
 */
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Components.UI.Menu
{
    /// <summary>
    /// Basic android menu to set all localization values.
    ///
    /// UGLY. USE AS EXAMPLE ONLY.
    /// </summary>
    public class AndroidMenu : MonoBehaviour
    {
        
        [SerializeField]
        private TMP_InputField _deviceNameInput;

        [SerializeField]
        private TMP_InputField _hostIPAddressInput;

        [SerializeField]
        private TMP_InputField _hostSubInput;

        [SerializeField]
        private TMP_InputField _hostReqInput;

        [SerializeField]
        private Button _saveButton;

        [SerializeField]
        private TMP_Text _deviceID;
        
        private AbsorberHeadset _device;
        private string _deviceName;
    }
}
