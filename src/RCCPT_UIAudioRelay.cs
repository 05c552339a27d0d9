/*
 * Forwards pointer hover and click events on a UI object to RCCPT_UIAudio, skipping both while an
 * attached Button is not interactable and skipping clicks when playClick is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QualeVo.RCCP.Tuner
{

    public class RCCPT_UIAudioRelay : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {

        [HideInInspector]
        public bool playClick = true;

        Button button;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        /// <summary>
        /// With no Button on the object, the null check makes the relay treat it as interactable,
        /// so sounds still play.
        /// </summary>
        bool Interactable => !button || button.IsInteractable();

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Interactable)
                RCCPT_UIAudio.NotifyHover();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (playClick && Interactable)
                RCCPT_UIAudio.NotifyClick();
        }

    }

}
