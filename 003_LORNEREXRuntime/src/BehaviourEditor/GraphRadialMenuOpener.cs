/*
 * Opens a node's radial menu after a long press. A pointer down on a node (other than the entry
 * node) or on a command starts the WaitMenu coroutine, and the pending coroutine is kept in
 * _waitMenuCoroutine. WaitMenu counts down 0.2 seconds and gives up if the graph was panned, if
 * the finger count changes from one, or if the finger drifts more than 10 pixels from where it
 * pressed. If it runs to the end, it raises InvokeOpenMenu. Node move, drag, click and pointer-up
 * events, and Tick whenever the finger count isn't one, stop the pending wait and raise
 * InvokeCloseMenu.
 */
using System.Collections;
using System.Linq;
using BRAMENEX.CoroutineRunnerService;
using Lean.Touch;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public class GraphRadialMenuOpener : IInitializable, ITickable, System.IDisposable
  {
    /// <summary>
    /// Screen pixels the finger may drift from the press position before the long press is
    /// cancelled.
    /// </summary>
    private const float MaxPositionDelta = 10f;
    private const float TimeToMenuOpen = 0.2f;
    
    private readonly EditorHelper _editorHelper;
    private readonly INodeEvents _graphEvents;
    private readonly CommandInitializer _commandInitializer;
    private readonly ICoroutineRunner _coroutineRunner;
    private Coroutine _waitMenuCoroutine;

    public GraphRadialMenuOpener(
      CommandInitializer commandInitializer,
      EditorHelper editorHelper,
      IGraphProvider graphProvider,
      ICoroutineRunner coroutineRunner)
    {
      _commandInitializer = commandInitializer;
      _coroutineRunner = coroutineRunner;
      _graphEvents = graphProvider.Events;
      _editorHelper = editorHelper;
    }

    public void Initialize()
    {
      _commandInitializer.Events.OnAnyCommandPointerDownEvent += StartWaitRadialMenu;

      _graphEvents.OnNodePointerDownEvent += StartWaitRadialMenu;
      _graphEvents.OnNodeMovedEvent += ResetWaitMenuCoroutine;
      _graphEvents.OnNodeBeginDragEvent += ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerClickEvent += ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerDragEvent += ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerUpEvent += ResetWaitMenuCoroutine;
    }

    public void Dispose()
    {
      if (_commandInitializer?.Events != null)
        _commandInitializer.Events.OnAnyCommandPointerDownEvent -= StartWaitRadialMenu;

      if (_graphEvents == null)
        return;

      _graphEvents.OnNodePointerDownEvent -= StartWaitRadialMenu;
      _graphEvents.OnNodeMovedEvent -= ResetWaitMenuCoroutine;
      _graphEvents.OnNodeBeginDragEvent -= ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerClickEvent -= ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerDragEvent -= ResetWaitMenuCoroutine;
      _graphEvents.OnNodePointerUpEvent -= ResetWaitMenuCoroutine;
    }

    private void StartWaitRadialMenu(CommandView view, PointerEventData eventData)
    {
      // A press on a command opens the menu for the view of the node that owns that command.
      _waitMenuCoroutine = _coroutineRunner.StartCoroutine(WaitMenu(view.Node.View, eventData));
    }

    private void StartWaitRadialMenu(Node node, PointerEventData eventData)
    {
      if (node is EntryNodeView)
        return;

      _waitMenuCoroutine = _coroutineRunner.StartCoroutine(WaitMenu(node, eventData));
    }

    public void Tick()
    {
      // Gated on a pending wait, so Tick does not raise a close-menu event every frame while no
      // press is in progress.
      if (LeanTouch.Fingers.Count != 1 && _waitMenuCoroutine != null)
      {
        ResetWaitMenuCoroutine();
      }
    }

    private void ResetWaitMenuCoroutine(Node node, PointerEventData eventData)
    {
      ResetWaitMenuCoroutine();
    }

    private void ResetWaitMenuCoroutine(NodeMovedEventData movedEventData)
    {
      ResetWaitMenuCoroutine();
    }

    private void ResetWaitMenuCoroutine()
    {
      if (_waitMenuCoroutine != null)
      {
        _coroutineRunner.StopCoroutine(_waitMenuCoroutine);
        _waitMenuCoroutine = null;
      }

      // Raised even when nothing was pending, so pointer up or drag after the menu opened also
      // closes it.
      _graphEvents.InvokeCloseMenu();
    }

    private IEnumerator WaitMenu(Node node, PointerEventData eventData)
    {
      // The first checks run only on the frame after the press.
      yield return null;

      var time = TimeToMenuOpen;
      var startPosition = eventData.position;

      // At 60 frames per second deltaTime is about 0.0167, so the countdown runs about 12 frames
      // before the menu opens.
      while (time > 0)
      {
        if (_editorHelper.IsGraphMoved)
        {
          ResetWaitMenuCoroutine();
          yield break;
        }

        if (LeanTouch.Fingers.Count != 1)
        {
          ResetWaitMenuCoroutine();
          yield break;
        }

        // Fingers.First is safe here because exactly one finger was just confirmed; moving 6 px
        // right and 8 px down gives 10, which does not exceed the limit.
        var distance = (LeanTouch.Fingers.First().ScreenPosition - startPosition).magnitude;
        if (distance > MaxPositionDelta)
        {
          ResetWaitMenuCoroutine();
          yield break;
        }

        time -= Time.deltaTime;
        yield return null;
      }

      _graphEvents.InvokeOpenMenu(node, eventData);
    }
  }
}
