using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tumbleweed
{
    /// <summary>
    /// The single mediator. Holds the methods of registered objects as WeakAction, so it
    /// does not keep the objects themselves from garbage collection.
    /// </summary>
    internal sealed class Mediator
    {
        public static Mediator Instance { get; } = new Mediator();

        private readonly List<WeakAction> actions = new List<WeakAction>();

        private Mediator()
        {
        }

        /// <summary>
        /// Remembers the object's public methods without parameters or result; entries of collected
        /// objects are removed along the way.
        /// </summary>
        public void Register(object target)
        {
            lock (actions)
            {
                actions.RemoveAll(action => action.HasBeenCollected);

                foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!method.IsSpecialName && method.ReturnType == typeof(void) && method.GetParameters().Length == 0)
                    {
                        actions.Add(new WeakAction(target, typeof(Action), method));
                    }
                }
            }
        }
    }
}
