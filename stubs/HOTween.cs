// Stand-in for the HOTween tweening library (Holoville.HOTween): a tween sets each named property to
// its end value at once, then runs OnComplete.
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
    }

    public class Tweener
    {
    }

    public class TweenParms
    {
        internal Dictionary<string, object> props = new Dictionary<string, object>();
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string propName, object endVal)
        {
            props[propName] = endVal;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback f)
        {
            onComplete = f;
            return this;
        }
    }

    public static class HOTween
    {
        /// <summary>
        /// The duration is ignored, where HOTween spreads the change over it.
        /// </summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            foreach (var p in parms.props)
            {
                target.GetType().GetProperty(p.Key).SetValue(target, p.Value);
            }
            if (parms.onComplete != null)
            {
                parms.onComplete();
            }
            return new Tweener();
        }
    }
}
