/*
 * Invisible UI catcher that swallows scroll events on non-mobile platforms and forwards clicks and
 * drags to a sibling named PointerListener. Start looks that sibling up under the parent. When it
 * is missing, an error is logged and clicks and drags are dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GlobalScrollHandler : MonoBehaviour, IScrollHandler, IPointerClickHandler, IDragHandler
{
    private GameObject _pointerListener;

    private void Start()
    {
        Transform pointerListenerTransform = transform.parent.Find("PointerListener");
        _pointerListener = pointerListenerTransform != null ? pointerListenerTransform.gameObject : null;
        if (_pointerListener == null)
        {
            Debug.LogError(
                "<color=red>[" + nameof(GlobalScrollHandler) + "." + nameof(Start) + "]</color>  PointerListener  не  найден  в  EditorCanvas!");
        }
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (Application.isMobilePlatform == false)
        {
            // Marks the scroll as used; this is skipped on mobile platforms.
            eventData.Use();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_pointerListener != null)
        {
            ExecuteEvents.Execute(_pointerListener, eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_pointerListener != null)
        {
            ExecuteEvents.Execute(_pointerListener, eventData, ExecuteEvents.dragHandler);
        }
    }
}
