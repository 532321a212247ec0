/*
 * Shortcuts that send a component's show, hide and active checks to its GameObject, plus a
 * coroutine stop that ignores null, a trim of the clone suffix and setters for single
 * RectTransform insets.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Extensions
{
    public static class ComponentExtensions
    {
        public static void Show(this Component component) => component.gameObject.SetActive(true);

        public static void Hide(this Component component) => component.gameObject.SetActive(false);

        public static void SetActive(this Component component, bool isActive) => component.gameObject.SetActive(isActive);

        /// <summary>
        /// Reads activeSelf, the object's own flag, so it can be true while a parent is inactive.
        /// </summary>
        public static bool IsActive(this Component component) => component.gameObject.activeSelf;

        /// <summary>
        /// Stops the coroutine when there is one; a null handle is ignored.
        /// </summary>
        public static void SafeStopCoroutine(this MonoBehaviour behaviour, Coroutine coroutine)
        {
            if (coroutine != null)
            {
                behaviour.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Instantiate appends (Clone) to the name, so Enemy(Clone) becomes Enemy again.
        /// </summary>
        public static void RemoveCloneFromName(this GameObject gameObject) =>
            gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);

        /// <summary>
        /// Insets are measured inward from the anchors: left and bottom go into offsetMin
        /// unchanged, right and top are negated into offsetMax, and each setter keeps the other
        /// axis.
        /// </summary>
        public static void Left(this RectTransform rect, float inset) =>
            rect.offsetMin = new Vector2(inset, rect.offsetMin.y);

        public static void Right(this RectTransform rect, float inset) =>
            rect.offsetMax = new Vector2(-inset, rect.offsetMax.y);

        public static void Top(this RectTransform rect, float inset) =>
            rect.offsetMax = new Vector2(rect.offsetMax.x, -inset);

        public static void Bottom(this RectTransform rect, float inset) =>
            rect.offsetMin = new Vector2(rect.offsetMin.x, inset);
    }
}
