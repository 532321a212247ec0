/*
 * Tracks which connection is highlighted in the graph: the selected curve is drawn yellow and
 * flagged selected on the BezierCurveDrawer, and deselected curves are reset to white. It reacts
 * to the connections controller's OnConnectionChanged, which Start subscribes to after Zenject has
 * called Construct. Each selection change is reported through OnConnectionSelected. At most one id
 * is held, and an empty string means nothing is selected.
 */
using System;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class ConnectionSelector : MonoBehaviour
    {
        /// <summary>
        /// True when a connection becomes selected. False when a selection is cleared or a change
        /// arrives while no condition is selected.
        /// </summary>
        public event Action<bool> OnConnectionSelected;

        [SerializeField]
        private BezierCurveDrawer _curveDrawer;
        
        private IEditorConnectionsController _editorConnectionsController;
        private string _selectedId;
        private IEditorNodeSelectionController _nodeSelectionController;

        [Inject]
        public void Construct(IEditorConnectionsController editorConnectionsController, IEditorNodeSelectionController nodeSelectionController)
        {
            _nodeSelectionController = nodeSelectionController;
            _editorConnectionsController = editorConnectionsController;
        }

        private void Start()
        {
            _editorConnectionsController.OnConnectionChanged += OnConnectionChanged;
        }

        private void OnDestroy()
        {
            // Guards against destruction before injection has run.
            if (_editorConnectionsController != null)
                _editorConnectionsController.OnConnectionChanged -= OnConnectionChanged;
        }

        /// <summary>
        /// Clears any selection and reports false; the node and pointer arguments are not read.
        /// </summary>
        private void RemoveSelectedConnection(Node node, PointerEventData eventData)
        {
            RemoveSelectedConnection();
            NotifyAboutConnectionChange(false);
        }
        
        private void RemoveSelectedConnection(PointerEventData eventData)
        {
            RemoveSelectedConnection();
            NotifyAboutConnectionChange(false);
        }

        private void OnNodeSelectionChanged()
        {
            if (_nodeSelectionController.HasSelectedNode)
            {
                RemoveSelectedConnection();
                NotifyAboutConnectionChange(false);
            }
        }

        /// <summary>
        /// With a condition selected, a different previously selected id is cleared first, and a
        /// non-empty id becomes the selection, reported as true. Without one, a non-empty id is
        /// deselected if it was the selection, or just reset to white otherwise, and false is
        /// reported. An empty id clears any current selection.
        /// </summary>
        private void OnConnectionChanged(string id)
        {
            if (_editorConnectionsController.SelectedCondition != null)
            {
                if (!string.IsNullOrEmpty(_selectedId) && _selectedId != id)
                {
                    RemoveSelectedConnection();
                    NotifyAboutConnectionChange(false);
                }

                if (!string.IsNullOrEmpty(id))
                {
                    _selectedId = id;
                    ChangeConnectionStatus(_selectedId, true, Color.yellow);

                    NotifyAboutConnectionChange(true);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(id))
                {
                    if (_selectedId == id)
                    {
                        RemoveSelectedConnection();
                    }
                    else
                    {
                        ChangeConnectionStatus(id, false, Color.white);
                    }
                    
                    NotifyAboutConnectionChange(false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(_selectedId))
                    {
                        RemoveSelectedConnection();
                        NotifyAboutConnectionChange(false);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected, so callers need not check first.
        /// </summary>
        private void RemoveSelectedConnection()
        {
            if (!string.IsNullOrEmpty(_selectedId))
            {
                ChangeConnectionStatus(_selectedId, false, Color.white);
                _selectedId = string.Empty;
            }
        }

        private void ChangeConnectionStatus(string id, bool isSelected, Color color)
        {
            _curveDrawer.SetConnectionColor(id, color);
            _curveDrawer.SetConnectionSelectStatus(id, isSelected);
        }

        private void NotifyAboutConnectionChange(bool isSelected)
        {
            OnConnectionSelected?.Invoke(isSelected);
        }
    }
}
