using System;

namespace WelleTec.Tools.Types
{
    /// <summary>
    /// Pair of values of types specified (be it value or reference)
    /// </summary>
    /// <typeparam name="T1">Type of first object</typeparam>
    /// <typeparam name="T2">Type of second object</typeparam>
    [Serializable]
    public class Pair<T1,T2>
    {
        /// <summary>
        /// Unlike the untyped Pair, the two values are kept in typed fields, so value types are not
        /// boxed.
        /// </summary>
        private T1 val1;
        private T2 val2;

        /// <summary>
        /// Gets or sets the first value.
        /// </summary>
        /// <value>The first value.</value>
        public T1 Val1 {get{return val1;}set{val1 = value;}}
        /// <summary>
        /// Gets or sets the second value.
        /// </summary>
        /// <value>The second value.</value>
        public T2 Val2 {get{return val2;}set{val2 = value;}}

        /// <summary>
        /// Initializes a new instance of the <see cref="Pair&lt;T1,T2&gt;"/> class.
        /// </summary>
        /// <param name="val1">The first value.</param>
        /// <param name="val2">The second value.</param>
        public Pair(T1 val1, T2 val2)
        {
            this.val1 = val1;
            this.val2 = val2;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Pair&lt;T1,T2&gt;"/> class.
        /// </summary>
        public Pair()
        {
            // For reference types both values are null; for value types they are zero-valued.
            val1 = default(T1);
            val2 = default(T2);
        }
    }

}
