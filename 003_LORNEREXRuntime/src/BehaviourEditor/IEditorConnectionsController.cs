/*
 * Contract for the editor's connections between nodes, addressed by string ids. It covers
 * creating, finding, deleting and clearing connections, and connecting interactively from a node
 * until a pointer release. Events carry the id of the affected connection.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IEditorConnectionsController
    {
        ConnectionModel SelectedCondition { get; }
        ConnectionModel Get(string guid);
        IEnumerable<ConnectionModel> All { get; }
        ConnectionModel Connect(string fromNodeId, string toNodeId);
        event Action<string> OnConnectionDeleted;
        void Delete(string id);
        void Clear();
        void DeleteConnectionsOf(string nodeId);
        /// <summary>
        /// StartConnecting begins a connection from a node, and StopConnecting receives the Unity
        /// pointer data of the release.
        /// </summary>
        void StartConnecting(string fromNodeId, bool isStart = false);
        void StopConnecting(PointerEventData eventData);
        void ClickOnConnection(string id);
        void DeleteConnections(string fromNodeId, string toNodeId);
        void StartConnectingWithoutWindow(string fromNodeId, bool isStart = false);
        
        event Action<string> OnConnectionCreated;
        event Action<string> OnConnectionChanged;

        void OnConnectionDataChanged();
    }
}
