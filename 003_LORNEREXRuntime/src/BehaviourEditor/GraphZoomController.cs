/*
 * Zooms the graph with pinch gestures: on each LeanTouch gesture, if the editor is on top and a
 * graph is loaded, the inverse of the pinch ratio goes to ZoomMultiply.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using Lean.Touch;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class GraphZoomController : IInitializable, System.IDisposable
  {
    private readonly EditorHelper _editorHelper;
    private readonly IGraphProvider _graphProvider;

    public GraphZoomController(EditorHelper editorHelper, IGraphProvider graphProvider)
    {
      _editorHelper = editorHelper;
      _graphProvider = graphProvider;
    }

    public void Initialize()
    {
      LeanTouch.OnGesture += OnGesture;
    }

    private void OnGesture(List<LeanFinger> fingers)
    {
      if (!_editorHelper.IsEditorOnTop())
        return;

      if (_graphProvider.Graph == null)
        return;
      
      // A wheel sensitivity of 0 leaves the mouse wheel out of the ratio. An unchanged finger
      // spacing gives 1, which is skipped, and a ratio of 0.8 becomes a factor of 1.25.
      var finalPinchRatio = 1f / LeanGesture.GetPinchRatio(fingers, 0f);
      if (finalPinchRatio.IsOne())
        return;

      _graphProvider.Graph.ZoomMultiply(finalPinchRatio);
    }

    public void Dispose()
    {
      LeanTouch.OnGesture -= OnGesture;
    }
  }
}
