/*
 * Input popup controller that reuses the common popup setup, then swaps the OK button's handlers
 * so pressing OK validates the typed text first. Bind must call the base first, since the base
 * attaches the handlers removed here. Data that is not an InputPopup keeps the plain base
 * behaviour.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.Infrastructure.Popup;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup;

public class InputPopupController : PopupControllerBase<InputPopupElement>
{
    public InputPopupController(Core.Popup.Abstract.IPopupData data) : base(data)
    {
    }

    private LocalizedInputField inputField;
    
    public override void Bind()
    {
        base.Bind();

        if (Data is not Infrastructure.Popup.InputPopup inputPopup)
        {
            return;
        }

        inputField = Popup?.InputField;
        inputField.LocalizedPlaceholder = inputPopup.LocalizedInputHint;
        inputField.value = inputPopup.InitialText;

        if (inputPopup.LocalizedInputHint != null)
        {
            inputField.LocalizedPlaceholder = inputPopup.LocalizedInputHint;
        }
        
        if (Popup?.Footer.OkButton != null)
        {
            Popup.Footer.OkButton.clicked -= inputPopup.OnOk; // remove base handler
            Popup.Footer.OkButton.clicked -= ClosePopup;      // remove base close
            Popup.Footer.OkButton.clicked += TrySubmitResult; // add input handler
        }
        
        Popup?.MarkDirtyRepaint();


    }

    public override void Unbind()
    {
        base.Unbind();

        if (Data is not Infrastructure.Popup.InputPopup)
        {
            return;
        }

        Popup.Footer.OkButton.clicked -= TrySubmitResult;
    }
    
    private void TrySubmitResult()
    {

        if (Data is Infrastructure.Popup.InputPopup inputPopup)
        {

            var value = inputField.value;
            
            // A missing validator accepts any text. A failing one leaves the popup open and
            // invokes nothing, so a validator requiring non-empty text makes OK do nothing on an
            // empty field. On success the text goes to Result before OnOk runs and the popup
            // closes.
            if (inputPopup.Validate == null || inputPopup.Validate(value))
            {
                inputPopup.Result?.Invoke(value);
                inputPopup.OnOk?.Invoke();
                ClosePopup();
            }
        }
        else
        {
            ClosePopup();
        } 
    }
}
