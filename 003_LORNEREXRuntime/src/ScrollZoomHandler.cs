/*
 * Zooms the node graph with the mouse wheel while the editor is on top. Start resolves
 * EditorHelper, finds the NodeGraph and adds a transparent, stretched child carrying a
 * GlobalScrollHandler. Update ignores tiny wheel deltas, and ApplyZoom scales the graph by a
 * factor that grows when scrolls come in quick succession.
 */
using UnityEngine;
using Zenject;
using RuntimeNodeEditor;
using UnityEngine.UI;
using LORNEREX.Runtime.BehaviourEditor;

public class ScrollZoomHandler : MonoBehaviour
{
    private NodeGraph _graph;
    private float lastScrollTime;

    private const float baseZoomSpeed = 0.02f;
    private const float maxZoomSpeed = 0.1f;
    private const float minScrollThreshold = 0.0001f;

    private EditorHelper _editorHelper;

    [Inject] private DiContainer _container;

    void Update()
    {
        if (_editorHelper.IsEditorOnTop() == false)
        {
            return;
        }

        if (Mathf.Abs(Input.mouseScrollDelta.y) <= minScrollThreshold)
        {
            return;
        }

        ApplyZoom(Input.mouseScrollDelta.y);
    }

    private void Start()
    {
        _editorHelper = _container.Resolve<EditorHelper>();
        _graph = FindObjectOfType<NodeGraph>();
        if (_graph == null)
        {
            Debug.LogError("NodeGraph не найден!");
        }

        GameObject globalScrollHandlerGO = new GameObject(nameof(GlobalScrollHandler));
        globalScrollHandlerGO.transform.SetParent(gameObject.transform, false);
        globalScrollHandlerGO.AddComponent<Image>();
        globalScrollHandlerGO.AddComponent<GlobalScrollHandler>();
        Transform pointerListenerTransform = transform.Find("PointerListener");
        if (pointerListenerTransform != null)
        {
            // Placed one sibling after PointerListener, so the catcher draws above it and receives
            // UI raycasts first.
            globalScrollHandlerGO.transform.SetSiblingIndex(pointerListenerTransform.GetSiblingIndex() + 1);
        }
        else
        {
            Debug.LogError("<color=red>[" + nameof(ScrollZoomHandler) + "." + nameof(Start) + "]</color> PointerListener не найден в EditorCanvas!");
        }

        RectTransform rectTransform = globalScrollHandlerGO.GetComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        Image image = globalScrollHandlerGO.GetComponent<Image>();
        // Alpha 0 keeps the Image invisible while it still serves as a raycast target.
        image.color = new Color(1, 1, 1, 0);
    }

    private void ApplyZoom(float scrollAmount)
    {
        if (_graph != null)
        {
            float time = Time.time;
            float _deltaTime = time - lastScrollTime;
            lastScrollTime = time;

            // A floor of 0.01 seconds avoids dividing by zero when two scrolls share the same
            // time.
            if (_deltaTime < 0.01f)
            {
                _deltaTime = 0.01f;
            }

            // Speed is 0.02 divided by the seconds since the last scroll, clamped to 0.02..0.1;
            // e.g. scrolls 0.1 s apart give 0.2, clamped to 0.1, so a notch of 1 zooms by 1.1,
            // while a notch after a pause of a second or more zooms by 1.02.
            float zoomSpeed = Mathf.Clamp(baseZoomSpeed / _deltaTime, baseZoomSpeed, maxZoomSpeed);
            float zoomAmount = 1 + scrollAmount * zoomSpeed;

            _graph.ZoomMultiply(zoomAmount);
        }
        else
        {
            Debug.LogWarning("Граф не установлен!");
        }
    }
}
