// Stand-in for NPBehave (behaviour trees; the game uses a fork whose Action takes a name first).
// It is not NPBehave: small own code written from the game's calls. A tree runs its whole decision
// synchronously inside Root.Start(); there is no clock, and the root never restarts its main node.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NPBehave
{
    public abstract class Node
    {
        private readonly string name;
        internal Container parentNode;
        internal bool active;
        internal bool stopRequested;

        protected Node(string name)
        {
            this.name = name;
        }

        internal void StartNode()
        {
            this.active = true;
            this.stopRequested = false;
            this.DoStart();
        }

        internal void StopNode()
        {
            if (!this.active || this.stopRequested)
            {
                return;
            }
            this.stopRequested = true;
            this.DoStop();
        }

        protected virtual void DoStart()
        {
        }

        protected virtual void DoStop()
        {
        }

        /// <summary>
        /// Ends this node and tells its parent the result at once.
        /// </summary>
        protected void Stopped(bool success)
        {
            if (!this.active)
            {
                return;
            }
            this.active = false;
            this.stopRequested = false;
            if (this.parentNode != null)
            {
                this.parentNode.ChildStopped(this, success);
            }
        }

        public override string ToString()
        {
            return this.name;
        }
    }

    public abstract class Container : Node
    {
        protected Container(string name) : base(name)
        {
        }

        internal abstract void ChildStopped(Node child, bool success);
    }

    public abstract class Task : Node
    {
        protected Task(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// Runs Func&lt;bool&gt; and stops with its result, or runs a System.Action and succeeds.
    /// </summary>
    public class Action : Task
    {
        private readonly Func<bool> singleFrameFunc;
        private readonly System.Action action;

        public Action(string name, System.Action action) : base(name)
        {
            this.action = action;
        }

        public Action(string name, Func<bool> singleFrameFunc) : base(name)
        {
            this.singleFrameFunc = singleFrameFunc;
        }

        protected override void DoStart()
        {
            if (this.action != null)
            {
                this.action();
                this.Stopped(true);
                return;
            }
            this.Stopped(this.singleFrameFunc());
        }

        protected override void DoStop()
        {
            this.Stopped(false);
        }
    }

    /// <summary>
    /// Stays active until it is stopped from outside (Root.Stop), then fails.
    /// </summary>
    public class WaitUntilStopped : Task
    {
        public WaitUntilStopped() : base("WaitUntilStopped")
        {
        }

        protected override void DoStop()
        {
            this.Stopped(false);
        }
    }

    /// <summary>
    /// Base of Sequence and Selector: starts its children one after another.
    /// </summary>
    public abstract class Composite : Container
    {
        private readonly Node[] children;
        private int currentIndex;

        protected Composite(string name, Node[] children) : base(name)
        {
            this.children = children;
            foreach (Node child in children)
            {
                child.parentNode = this;
            }
        }

        /// <summary>The result that ends the composite early: false for a Sequence, true for a Selector.</summary>
        protected abstract bool EndsOn { get; }

        protected override void DoStart()
        {
            this.currentIndex = -1;
            this.ProcessNext();
        }

        protected override void DoStop()
        {
            if (this.currentIndex >= 0 && this.currentIndex < this.children.Length && this.children[this.currentIndex].active)
            {
                this.children[this.currentIndex].StopNode();
            }
            else
            {
                this.Stopped(false);
            }
        }

        internal override void ChildStopped(Node child, bool success)
        {
            if (this.stopRequested)
            {
                this.Stopped(false);
            }
            else if (success == this.EndsOn)
            {
                this.Stopped(success);
            }
            else
            {
                this.ProcessNext();
            }
        }

        private void ProcessNext()
        {
            this.currentIndex++;
            if (this.currentIndex < this.children.Length)
            {
                this.children[this.currentIndex].StartNode();
            }
            else
            {
                this.Stopped(!this.EndsOn);
            }
        }
    }

    /// <summary>Succeeds when every child succeeds; fails on the first failing child.</summary>
    public class Sequence : Composite
    {
        public Sequence(params Node[] children) : base("Sequence", children)
        {
        }

        protected override bool EndsOn
        {
            get { return false; }
        }
    }

    /// <summary>Succeeds on the first succeeding child; fails when every child fails.</summary>
    public class Selector : Composite
    {
        public Selector(params Node[] children) : base("Selector", children)
        {
        }

        protected override bool EndsOn
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Top of a tree. Start runs the main node at once; when the main node ends the root ends too.
    /// </summary>
    public class Root : Container
    {
        private readonly Node mainNode;

        public Root(Node mainNode) : base("Root")
        {
            this.mainNode = mainNode;
            mainNode.parentNode = this;
        }

        public void Start()
        {
            if (this.active)
            {
                return;
            }
            this.StartNode();
        }

        public void Stop()
        {
            this.StopNode();
        }

        protected override void DoStart()
        {
            this.mainNode.StartNode();
        }

        protected override void DoStop()
        {
            if (this.mainNode.active)
            {
                this.mainNode.StopNode();
            }
            else
            {
                this.Stopped(false);
            }
        }

        internal override void ChildStopped(Node child, bool success)
        {
            this.Stopped(success);
        }
    }

    public class Blackboard
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public void Set(string key, object value)
        {
            this.data[key] = value;
        }

        public T Get<T>(string key)
        {
            object value;
            if (this.data.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        public void Unset(string key)
        {
            this.data.Remove(key);
        }
    }

    public static class UnityContext
    {
        private static readonly Dictionary<string, Blackboard> sharedBlackboards = new Dictionary<string, Blackboard>();

        public static Blackboard GetSharedBlackboard(string key)
        {
            Blackboard blackboard;
            if (!sharedBlackboards.TryGetValue(key, out blackboard))
            {
                blackboard = new Blackboard();
                sharedBlackboards[key] = blackboard;
            }
            return blackboard;
        }
    }

    /// <summary>Inspector helper in the original; here it only holds the tree it is given.</summary>
    public class Debugger : MonoBehaviour
    {
        public Root BehaviorTree;
    }
}
