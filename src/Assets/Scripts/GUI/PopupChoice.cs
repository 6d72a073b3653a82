using Assets.Scripts.GUI.Popup.Struct;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI
{
    public class PopupChoice : GenericPopup
    {
        [SerializeField]
        public Button onComfirm;

        public override void InitListener(GenericPopupData pData, RuntimeAnimatorController anim)
        {
            base.InitListener(pData, anim);

            if (onComfirm != null)
            {
                onComfirm.onClick.AddListener(onAccept);
            }
        }

        protected override void disableAllListener()
        {
            base.disableAllListener();
            if (onComfirm != null)
            {
                onComfirm.onClick.RemoveAllListeners();
            }
        }

        protected override void onClose()
        {
            // Sets the refusal before closing so a plain close reports that the choice was
            // declined.
            result.hasAccepted = false;
            base.onClose();
        }

        protected void onAccept()
        {
            // The scale path calls onResult inside onClose, so the acceptance is set before the
            // base close runs and both the scale and Animator paths see the true value.
            result.hasAccepted = true;
            base.onClose();
        }
    }
}
