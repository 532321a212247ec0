/*
 * Pans the node graph when a single finger drags across empty space, and passes mouse-wheel scroll
 * to the graph. Initialize subscribes OnFingerUpdate to LeanTouch and Dispose removes it. Each
 * finger update goes through a chain of early exits: the editor must be on top, the radial menu
 * closed, a graph loaded and exactly one finger down. The finger must not be over a selected node,
 * a selected command or a selected connection, and no connection may be in progress; only then is
 * the graph moved. The shared EditorHelper.IsGraphMoved flag records whether the last update
 * really moved the graph, and GraphRadialMenuOpener reads it to cancel a pending long-press menu.
 */
using Lean.Touch;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class GraphMoveController : IInitializable, ITickable, System.IDisposable
  {
    /// <summary>
    /// Compared with LeanFinger.ScreenDelta, so the unit is screen pixels per update; a delta of
    /// (0.1, 0.1) has magnitude about 0.14, which still pans but does not set the flag.
    /// </summary>
    private const float GraphMoveThreshold = 0.2f;

    private readonly EditorHelper _editorHelper;
    private readonly IGraphProvider _graphProvider;
    private readonly IEditorNodesDatabase _nodesDatabase;
    private readonly EntryNodeController _entryNodeController;
    private readonly IEditorNodeSelectionController _selectionController;
    private readonly CommandController _commandController;
    private readonly IEditorConnectionsController _connectionsController;

    public GraphMoveController(
      EditorHelper editorHelper,
      IGraphProvider graphProvider,
      IEditorNodesDatabase nodesDatabase,
      EntryNodeController entryNodeController,
      IEditorNodeSelectionController selectionController,
      CommandController commandController,
      IEditorConnectionsController connectionsController)
    {
      _connectionsController = connectionsController;
      _editorHelper = editorHelper;
      _graphProvider = graphProvider;
      _nodesDatabase = nodesDatabase;
      _entryNodeController = entryNodeController;
      _selectionController = selectionController;
      _commandController = commandController;
    }

    public void Initialize()
    {
      LeanTouch.OnFingerUpdate += OnFingerUpdate;
    }

    private void OnFingerUpdate(LeanFinger leanFinger)
    {
      // Cleared first so that every early return below leaves the flag false, and it only ever
      // reflects movement from this update.
      _editorHelper.IsGraphMoved = false;

      if (!_editorHelper.IsEditorOnTop())
        return;

      if (_editorHelper.IsRadialMenuOpened)
        return;

      if (_graphProvider.Graph == null)
        return;

      if (LeanTouch.Fingers.Count != 1)
        return;

      // These checks use the finger's current position, so a drag over a selected element is left
      // to that element and the graph stays put.
      if (IsPointInSelectedNode(leanFinger.ScreenPosition))
        return;

      if (IsPointInSelectedCommand(leanFinger.ScreenPosition))
        return;

      if (IsPointInSelectedConnection(leanFinger.ScreenPosition))
        return;

      if (_graphProvider.Graph.drawer.IsConnecting)
        return;

      // Panning happens for any delta, even a tiny one; only the IsGraphMoved flag is gated by the
      // threshold.
      _graphProvider.Graph.MoveGraph(leanFinger.ScreenDelta);

      if (leanFinger.ScreenDelta.magnitude > GraphMoveThreshold)
        _editorHelper.IsGraphMoved = true;
    }

    public void Tick()
    {
      // With no fingers down no finger update arrives to clear the flag, so Tick clears it once
      // all fingers have lifted.
      if (LeanTouch.Fingers.Count == 0)
      {
        _editorHelper.IsGraphMoved = false;
      }

      HandleScroll();
    }

    private void HandleScroll()
    {
      // float.Epsilon is the smallest positive float, so any non-zero wheel movement passes this
      // check.
      if (Mathf.Abs(Input.mouseScrollDelta.y) > float.Epsilon)
      {
        if (!_editorHelper.IsEditorOnTop())
          return;
        if (_editorHelper.IsRadialMenuOpened)
          return;

        // Like finger panning, scrolling is skipped while no graph is loaded.
        if (_graphProvider.Graph == null)
          return;
        _graphProvider.Graph.OnGraphPointerScrolled(Input.mouseScrollDelta.y);
      }
    }

    private bool IsPointInSelectedCommand(Vector2 pos)
    {
      // The pattern match returns false both when nothing is selected and when the selection is
      // not a CommandView.
      if (_selectionController.SelectedCommand is not CommandView selected)
        return false;

      RectTransform rect = selected.RectTransform;
      // While a command is being moved this is true wherever the finger is, so panning stays
      // blocked for the whole move.
      return IsPointInRect(pos, rect) || _commandController.IsMovingCommand();
    }

    private bool IsPointInSelectedNode(Vector2 pos)
    {
      // When the entry node is selected, only its panel is tested and the loop over the other
      // nodes is skipped.
      EntryNodeView entryNode = _entryNodeController.EntryView;
      if (entryNode.IsSelected)
      {
        RectTransform rect = entryNode.PanelRect;
        return IsPointInRect(pos, rect);
      }

      foreach (EditorNode node in _nodesDatabase.All)
      {
        Node nodeView = node.View;
        if (!nodeView.IsSelected)
          continue;

        RectTransform rect = nodeView.PanelRect;
        if (IsPointInRect(pos, rect))
          return true;
      }

      return false;
    }

    private bool IsPointInSelectedConnection(Vector2 pos)
    {
      var connection = _connectionsController.SelectedCondition;
      if (connection == null)
        return false;

      // The connection is looked up by Id in the graph drawer; if it has no view or no line
      // renderer, the point counts as outside it.
      var connectionData = _graphProvider.Graph.drawer.GetConnectionData(connection.Id);
      var view = connectionData.View;
      if (view == null || connectionData.LineRenderer == null)
        return false;

      // The line and the circles at both of its ends all count as hit areas.
      return IsPointInRect(pos, connectionData.LineRenderer.rectTransform)
        || IsPointInRect(pos, view.StartPointCircleTransform)
        || IsPointInRect(pos, view.EndPointCircleTransform);
    }

    private bool IsPointInRect(Vector2 pos, RectTransform rect)
    {
      // A null camera is the form Unity uses for screen-space overlay canvases; the converted
      // point is tested against the rect's local bounds.
      RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, null, out Vector2 localPoint);
      return rect.rect.Contains(localPoint);
    }

    public void Dispose()
    {
      LeanTouch.OnFingerUpdate -= OnFingerUpdate;
    }
  }
}
