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
            // The text is read after base.onClose. Only the Animator path, which reports later,
            // receives it in result.str.
            base.onClose();
            result.str = inputField.text;
            inputField.text = string.Empty;
        }
    }
}
