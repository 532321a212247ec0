// Stand-in for Fluid Behavior Tree (CleverCrow.Fluid.BTs): BehaviorTreeBuilder and BehaviorTree. Not the real library.
using System;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Tasks;
using UnityEngine;

namespace CleverCrow.Fluid.BTs.Trees
{
    /// <summary>
    /// A built tree. Tick runs the root once; when the root finishes (Success or Failure) the whole tree is reset,
    /// so the next Tick starts again from the first node.
    /// </summary>
    public class BehaviorTree
    {
        public GameObject Owner { get; }
        /// <summary>The root: a sequence over the nodes added at the builder's top level.</summary>
        public SequenceTask Root { get; } = new SequenceTask("Root");
        /// <summary>How many times the root has finished.</summary>
        public int TickCount { get; private set; }

        public BehaviorTree(GameObject owner)
        {
            Owner = owner;
        }

        public TaskStatus Tick()
        {
            TaskStatus status = Root.Update();
            if (status != TaskStatus.Continue)
            {
                TickCount++;
                Reset();
            }

            return status;
        }

        public void Reset() => Root.Reset();
    }

    /// <summary>
    /// Fluent builder: Sequence/Selector open a composite that End closes; other calls add a leaf to the open composite.
    /// </summary>
    public class BehaviorTreeBuilder
    {
        private readonly BehaviorTree _tree;
        private readonly Stack<CompositeTask> _open = new Stack<CompositeTask>();

        public BehaviorTreeBuilder(GameObject owner)
        {
            _tree = new BehaviorTree(owner);
            _open.Push(_tree.Root);
        }

        public BehaviorTreeBuilder Sequence(string name = "Sequence") => Open(new SequenceTask(name));

        public BehaviorTreeBuilder Selector(string name = "Selector") => Open(new SelectorTask(name));

        public BehaviorTreeBuilder Condition(Func<bool> action) => Add(new ConditionTask("Condition", action));

        public BehaviorTreeBuilder Do(Func<TaskStatus> action) => Add(new ActionTask("Action", action));

        public BehaviorTreeBuilder WaitTime(float time = 1f) => Add(new WaitTimeTask("Wait Time", time));

        public BehaviorTreeBuilder End()
        {
            if (_open.Count <= 1)
                throw new InvalidOperationException("BehaviorTreeBuilder.End called with no open Sequence or Selector");
            _open.Pop();
            return this;
        }

        /// <summary>A composite still open is already in the tree (BombardierDefaultAI leaves its outer Sequence open).</summary>
        public BehaviorTree Build() => _tree;

        private BehaviorTreeBuilder Open(CompositeTask composite)
        {
            Add(composite);
            _open.Push(composite);
            return this;
        }

        private BehaviorTreeBuilder Add(TaskBase task)
        {
            _open.Peek().Children.Add(task);
            return this;
        }
    }
}
