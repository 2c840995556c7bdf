/*
 * Extends the confirmation menu into an alert with a header and an optional status icon that pops
 * in at the object tagged GuiEnterPoint. Start finds that point and pops the alert out. The
 * SetAlertState overloads then fill the text, header and callbacks before PopIn shows it.
 */
using System;
using _Absorber.App.Components.Generic.ConfirmationMenu;
using _Absorber.App.Components.UI.Menu.Device_Info_Menu;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.DeviceInfo;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Generic.AlertBox
{
    public class GenericAlertBox : GenericConfirmationMenu
    {
        [SerializeField] protected IconGroupViewController _myIcon;
        [SerializeField] protected TMP_Text _header;
        [SerializeField] protected Animator _myAnimator;
        [SerializeField] protected GameObject _myDialog;
        [SerializeField] protected GameObject _guiEnterPoint;
        
        
        private void Start()
        {
            // The serialized value is always replaced by this lookup, so PopIn depends on a tagged
            // object existing when Start runs.
            _guiEnterPoint = GameObject.FindGameObjectWithTag("GuiEnterPoint");
            PopOut();
        }

        public void PopIn()
        {
            transform.SetPositionAndRotation(_guiEnterPoint.transform.position, _guiEnterPoint.transform.rotation);
            // With an animator the PopIn trigger drives the display and the dialog object is left
            // alone; without one the dialog is simply activated.
            if (_myAnimator != null)
            {
                _myAnimator.SetTrigger("PopIn");
                return;
            }
            _myDialog.SetActive(true);
        }
        
        public void PopOut()
        {
            if (_myAnimator != null)
            {
                _myAnimator.SetTrigger("PopOut");
                return;
            }
            _myDialog.SetActive(false);
        }
        
        public void SetAlertState(string newText, string newHeader, DeviceInfoSettings.ImagesStatusModel dataBlock, System.Action confirmAction, System.Action cancelAction)
        {
            _header.text = newHeader;
            text.text = newText;
            // Replaces the base menu's callbacks, so Confirm and Cancel run these actions.
            onConfirmClick = confirmAction;
            onCancelClick = cancelAction;
            // dataBlock and _myIcon must be non-null here; this overload re-enables an
            // icon hidden by the other overload.
            _myIcon.gameObject.SetActive(true);
            _myIcon.MainIcon = dataBlock.StatusImages;
            _myIcon.MainIconColor = dataBlock.StatusColor;
            
        }
        
        public void SetAlertState(string newText, string newHeader, System.Action confirmAction, System.Action cancelAction)
        {
            _header.text = newHeader;
            text.text = newText;
            onConfirmClick = confirmAction;
            onCancelClick = cancelAction;
            // Unlike the icon overload, a missing icon is tolerated here.
            if (_myIcon != null)
            {
                _myIcon.gameObject.SetActive(false);
            }
        }
    }
}
