// Stand-in for Fluid Behavior Tree (CleverCrow.Fluid.BTs): task status and the task nodes the game builds. Not the real library.
using System;
using System.Collections.Generic;

namespace CleverCrow.Fluid.BTs.Tasks
{
    public enum TaskStatus
    {
        Success,
        Failure,
        Continue,
    }

    /// <summary>A node of a behaviour tree. Update runs it once; Reset makes it start over.</summary>
    public abstract class TaskBase
    {
        public string Name;
        public TaskStatus LastStatus { get; private set; }

        public TaskStatus Update()
        {
            LastStatus = OnUpdate();
            return LastStatus;
        }

        protected abstract TaskStatus OnUpdate();

        public virtual void Reset()
        {
        }
    }

    /// <summary>Runs a callback; its result is the task's status.</summary>
    public sealed class ActionTask : TaskBase
    {
        private readonly Func<TaskStatus> _action;

        public ActionTask(string name, Func<TaskStatus> action)
        {
            Name = name;
            _action = action;
        }

        protected override TaskStatus OnUpdate() => _action();
    }

    /// <summary>Success when the predicate holds, otherwise Failure.</summary>
    public sealed class ConditionTask : TaskBase
    {
        private readonly Func<bool> _predicate;

        public ConditionTask(string name, Func<bool> predicate)
        {
            Name = name;
            _predicate = predicate;
        }

        protected override TaskStatus OnUpdate() => _predicate() ? TaskStatus.Success : TaskStatus.Failure;
    }

    /// <summary>Continue until the scaled frame time (Time.deltaTime) added up over its ticks reaches the seconds, then Success.</summary>
    public sealed class WaitTimeTask : TaskBase
    {
        private readonly float _seconds;
        private float _elapsed;

        public WaitTimeTask(string name, float seconds)
        {
            Name = name;
            _seconds = seconds;
        }

        protected override TaskStatus OnUpdate()
        {
            _elapsed += UnityEngine.Time.deltaTime;
            return _elapsed >= _seconds ? TaskStatus.Success : TaskStatus.Continue;
        }

        public override void Reset() => _elapsed = 0f;
    }

    /// <summary>A node with children, run from the child it stopped at.</summary>
    public abstract class CompositeTask : TaskBase
    {
        public readonly List<TaskBase> Children = new List<TaskBase>();
        protected int ChildIndex;

        public override void Reset()
        {
            ChildIndex = 0;
            foreach (TaskBase child in Children)
                child.Reset();
        }
    }

    /// <summary>
    /// Runs children in order: stops with Failure at the first failing child, with Continue at a running child (resumed
    /// there on the next tick), and succeeds when all succeeded.
    /// </summary>
    public sealed class SequenceTask : CompositeTask
    {
        public SequenceTask(string name) => Name = name;

        protected override TaskStatus OnUpdate()
        {
            for (; ChildIndex < Children.Count; ChildIndex++)
            {
                TaskStatus status = Children[ChildIndex].Update();
                if (status != TaskStatus.Success)
                {
                    if (status == TaskStatus.Failure)
                        Reset();
                    return status;
                }
            }

            Reset();
            return TaskStatus.Success;
        }
    }

    /// <summary>
    /// Runs children in order until one does not fail: returns its Success, or Continue (resumed at that child on the next
    /// tick); Failure when every child failed.
    /// </summary>
    public sealed class SelectorTask : CompositeTask
    {
        public SelectorTask(string name) => Name = name;

        protected override TaskStatus OnUpdate()
        {
            for (; ChildIndex < Children.Count; ChildIndex++)
            {
                TaskStatus status = Children[ChildIndex].Update();
                if (status != TaskStatus.Failure)
                {
                    if (status == TaskStatus.Success)
                        Reset();
                    return status;
                }
            }

            Reset();
            return TaskStatus.Failure;
        }
    }
}
