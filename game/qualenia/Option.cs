/*
 * Minimal optional value: Some wraps a value, None holds none, and MatchAction runs a callback
 * only when a value is present.
 */
using System;

namespace qualenia.Functional
{
    /// <summary>
    /// A value that may be missing.
    /// </summary>
    public class Option<T>
    {
        readonly T mValue;
        readonly bool mHasValue;

        internal Option(T value, bool hasValue)
        {
            mValue = value;
            mHasValue = hasValue;
        }

        public static Option<T> None
        {
            // Each read builds a new empty option.
            get { return new Option<T>(default(T), false); }
        }

        public void MatchAction(Action<T> onSome)
        {
            // Some(null) still counts as a value, so the callback then receives null.
            if (mHasValue)
            {
                onSome(mValue);
            }
        }
    }

    public static class Option
    {
        public static Option<T> Some<T>(T value)
        {
            return new Option<T>(value, true);
        }
    }
}
