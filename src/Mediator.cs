using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tumbleweed
{
    /// <summary>
    /// Единственный посредник. Хранит методы зарегистрированных объектов как WeakAction, поэтому
    /// не удерживает сами объекты от сборки мусора.
    /// </summary>
    internal sealed class Mediator
    {
        public static Mediator Instance { get; } = new Mediator();

        private readonly List<WeakAction> actions = new List<WeakAction>();

        private Mediator()
        {
        }

        /// <summary>
        /// Запоминает открытые методы объекта без параметров и результата; записи собранных
        /// объектов при этом удаляются.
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
