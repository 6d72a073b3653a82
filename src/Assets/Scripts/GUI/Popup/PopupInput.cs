using Assets.Scripts.GUI.Popup.Struct;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Popup
{
    public class PopupInput : GenericPopup
    {
        [SerializeField]
        InputField inputField;

        [SerializeField]
        string defaultInputTxt = "...";

        public override void InitListener(GenericPopupData pData, RuntimeAnimatorController anim)
        {
            base.InitListener(pData, anim);

            Text placeHolder = (Text)inputField.placeholder;
            placeHolder.text = defaultInputTxt;
        }

        protected override void onClose()
        {
            // The text is stored before base.onClose, which reports the result at once when there
            // is no close animation.
            result.str = inputField.text;
            base.onClose();
            inputField.text = string.Empty;
        }
    }
}
