/*
 * Radial action menu for one node. SaveNode records the node and whether it is an EditorNodeView
 * whose data has a parent, and the Unlink button is shown only in that case. Show and Hide drive
 * the animator's Open flag and the node's IsInvokedMenu marker. The buttons report hovered actions
 * through SetAction. GetChosenActionType prefers a button that is hovered now, and otherwise falls
 * back to the last reported action for 0.3 seconds.
 */
using System.Linq;
using RuntimeNodeEditor;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public class NodeRadialMenu : MonoBehaviour
  {
    private const float TimeToSaveAction = 0.3f;

    private static readonly int OpenAnimatorHashKey = Animator.StringToHash("Open");

    [SerializeField] private RadialEditorSelectedNodeButton[] _buttons;
    [SerializeField] private Animator _menuAnimator;

    public Node Node { get; private set; }

    private bool _isParentNode;

    private RadialEditorSelectedNodeButton _unlinkButton;
    private RadialButtonActionType _lastAction;
    private float _lastActionTime;

    private void Start()
    {
      FindUnlinkButton();

      foreach (var button in _buttons)
      {
        button.Menu = this;
      }
    }

    private void FindUnlinkButton()
    {
      _unlinkButton =
        _buttons.FirstOrDefault(x => x.ActionType == RadialButtonActionType.Unlink);
    }

    public void Show()
    {
      if (Node != null)
        Node.IsInvokedMenu = true;

      // Show may run before Start, so the Unlink button is also looked up here when it is still
      // missing.
      if (_unlinkButton == null)
        FindUnlinkButton();

      _unlinkButton.gameObject.SetActive(_isParentNode);

      gameObject.SetActive(true);
      _menuAnimator.SetBool(OpenAnimatorHashKey, true);

      _lastAction = RadialButtonActionType.None;
      _lastActionTime = 0;
    }

    public void SetAction(RadialButtonActionType type)
    {
      _lastAction = type;
      _lastActionTime = Time.time;
    }

    public void Hide()
    {
      _menuAnimator.SetBool(OpenAnimatorHashKey, false);

      for (int i = 0; i < _buttons.Length; i++)
      {
        _buttons[i].Reset();
      }

      if (Node != null)
        Node.IsInvokedMenu = false;

      Node = null;
    }

    public RadialButtonActionType GetChosenActionType()
    {
      var chosenButton = _buttons.FirstOrDefault(x => x.IsEntered);
      if (chosenButton != null)
        return chosenButton.ActionType;

      // A zero time means nothing has been reported since Show. If a button was last reported at
      // t=5.0, a query at 5.2 returns its action and a query at 5.4 returns None.
      if (_lastActionTime > 0)
      {
        if (Time.time - _lastActionTime < TimeToSaveAction)
          return _lastAction;
      }

      return RadialButtonActionType.None;
    }

    public void SaveNode(Node node)
    {
      Node = node;
      _isParentNode = node is EditorNodeView editorNode && editorNode.Data.HasParent();
    }

    private void OnEndCloseAnimation()
    {
      gameObject.SetActive(false);
    }
  }
}
