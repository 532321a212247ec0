/*
 * Serializable position and size of a state node; Default builds a fresh zero instance on each
 * access, so callers may change it safely.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    [Serializable]
    public sealed class StateMetaData
    {
        public Vector2 Position;
        public Vector2 Size;
        
        public StateMetaData(Vector2 position, Vector2 size)
        {
            Position = position;
            Size = size;
        }

        public static StateMetaData Default => new StateMetaData(Vector2.zero, Vector2.zero);
    }
}
