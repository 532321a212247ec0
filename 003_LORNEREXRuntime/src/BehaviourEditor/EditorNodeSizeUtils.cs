/*
 * Measures the padded bounding box that encloses a set of RectTransforms in their common parent's
 * local space and returns its center and size; an empty set yields zero for both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public static class EditorNodeSizeUtils
	{
		private static readonly Vector3[] Corners = new Vector3[4];

		public static void GetAllRectsSize(IEnumerable<RectTransform> children, float offsetSize, out Vector3 localPosition, out Vector2 sizeDelta)
		{
			bool hasAnyRect = false;
			float axisLeftX = float.MaxValue;
			float axisTopY = float.MinValue;
			float axisRightX = float.MinValue;
			float axisBottomY = float.MaxValue;
			foreach (RectTransform child in children)
			{
				Vector3 offset = child.localPosition;
				// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so index 1
				// gives the left and top edges and index 3 the right and bottom; only
				// localPosition is added, so child scale and rotation do not enter the box.
				child.GetLocalCorners(Corners);
				hasAnyRect = true;
				axisLeftX = Mathf.Min(Corners[1].x + offset.x, axisLeftX);
				axisTopY = Mathf.Max(Corners[1].y + offset.y, axisTopY);
				axisRightX = Mathf.Max(Corners[3].x + offset.x, axisRightX);
				axisBottomY = Mathf.Min(Corners[3].y + offset.y, axisBottomY);
			}

			if (!hasAnyRect)
			{
				localPosition = Vector3.zero;
				sizeDelta = Vector2.zero;
				return;
			}

			axisLeftX -= offsetSize;
			axisTopY += offsetSize;
			axisRightX += offsetSize;
			axisBottomY -= offsetSize;

			// Example: boxes spanning x -50..150 and y -70..20 with an offset of 10 become
			// -60..160 and -80..30, giving center (50, -25) and size (220, 110).
			localPosition = new Vector3((axisRightX + axisLeftX) / 2, (axisTopY + axisBottomY) / 2);
			sizeDelta = new Vector2(Mathf.Abs(axisRightX - axisLeftX), Mathf.Abs(axisBottomY - axisTopY));
		}
	}
}
