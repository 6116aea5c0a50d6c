/*
 * Reports a press and a release of one singer through an event that carries the serialized singer
 * index and whether it is now held.
 */
namespace Assets.Scripts.Karaoke
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    #region Event CallBackEvent
    public class CustomCreatedEvent : UnityEvent<int, bool>
    {
    }
    #endregion

    public class Singer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        #region Custom Events
        public CustomCreatedEvent onHeldEvent;

        /// <summary>
        /// Creates and returns the event so a caller can add listeners; it must run before the
        /// first press, since both handlers invoke onHeldEvent directly.
        /// </summary>
        public CustomCreatedEvent AwakeSinger() { return onHeldEvent = new CustomCreatedEvent();  }
        #endregion
        #region Singer CallBack
        /// <summary>
        /// Makes each press report true once and each release report false once.
        /// </summary>
        bool isHold;
        [SerializeField]
        int m_singerIndex;
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isHold)
                onHeldEvent.Invoke(m_singerIndex, true);

            isHold = true;
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (isHold)
                onHeldEvent.Invoke(m_singerIndex, false);

            isHold = false;
        }
        #endregion
    }
}
