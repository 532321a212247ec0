/*
 * Hover state for one radial menu button. Entering scales the button up, shows its tip, marks it
 * as entered and reports its action to the Menu that NodeRadialMenu.Start assigns. While the
 * button stays entered, Update re-reports the action every frame so the menu's timestamp stays
 * fresh. Exit reports the action once more and then resets, which lets the menu accept the action
 * briefly after the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public class RadialEditorSelectedNodeButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    [field: SerializeField] public RadialButtonActionType ActionType { get; private set; }
    [SerializeField] private GameObject _tipParent;
    [SerializeField] private Vector3 _enteredScale = Vector3.one;
    [SerializeField] private Vector3 _defaultScale = Vector3.one;

    public NodeRadialMenu Menu;

    public bool IsEntered { get; private set; }

    public void OnPointerEnter(PointerEventData eventData)
    {
      transform.localScale = _enteredScale;
      if (_tipParent != null)
        _tipParent.SetActive(true);
      IsEntered = true;

      Menu.SetAction(ActionType);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      Menu.SetAction(ActionType);

      Reset();
    }

    public void Update()
    {
      if (IsEntered)
        Menu.SetAction(ActionType);
    }

    public void Reset()
    {
      transform.localScale = _defaultScale;
      if (_tipParent != null)
        _tipParent.SetActive(false);
      IsEntered = false;
    }
  }
}
