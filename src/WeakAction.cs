/*
 * Records a method by name so it can be rebuilt into a delegate later without keeping its target
 * object alive. For a null target, the method's declaring type is stored. Otherwise only a weak
 * reference to the target is kept.
 */
using System;
using System.Reflection;

namespace Tumbleweed
{
    public class WeakAction
    {
        private readonly WeakReference _target;
        private readonly Type _ownerType;
        private readonly Type _actionType;
        private readonly string _methodName;

        public WeakAction(object target, Type actionType, MethodBase mi)
        {
            if (target == null)
                _ownerType = mi.DeclaringType;
            else
                _target = new WeakReference(target);

            _methodName = mi.Name;
            _actionType = actionType;
        }

        public Type ActionType => _actionType;
        
        /// <summary>
        /// A static entry never counts as collected; an instance entry counts once its target is
        /// gone.
        /// </summary>
        public bool HasBeenCollected => (_ownerType == null) && (_target == null || !_target.IsAlive);
        
        public Delegate GetMethod()
        {
            if (_ownerType != null)
                return Delegate.CreateDelegate(_actionType, _ownerType, _methodName);
            
            // The target is read into a local after the IsAlive check because it may be collected
            // between the two steps; in that case null is returned.
            if ((_target != null) && _target.IsAlive)
                if (_target.Target is object target)
                    return Delegate.CreateDelegate(_actionType, target, _methodName);

            return null;
        }
    }
}
