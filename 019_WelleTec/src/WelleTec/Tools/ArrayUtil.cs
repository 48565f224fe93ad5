#region Using directives

using System;
using System.Runtime.Remoting;
using WelleTec.Tools;

#endregion Using directives

namespace WelleTec.Tools
{
    /// <summary>
    /// Utility for collection manipulation.
    /// </summary>
    public class ArrayUtil
    {
        private ArrayUtil()
        {
        }

        /// <summary>
        /// Combines the given array and item into a new array.
        /// </summary>
        /// <param name="array">Initial array to combine.</param>
        /// <param name="item">Item to add to initial array.</param>
        /// <returns>New array containing array and item.</returns>
        public static object[] Combine(object[] array, object item)
        {            
            // Always allocates a new array; the input is never modified and a null array throws.
            object[] newArray = new object[array.Length + 1];

            array.CopyTo(newArray, 0);
            newArray[array.Length] = item;

            return newArray;
        }

        /// <summary>
        /// Combines the given array and item into a new array.
        /// </summary>
        /// <param name="array1">Initial array to combine.</param>
        /// <param name="array2">Second array to combine to the end of the first array.</param>
        /// <returns>New array containing array and item.</returns>
        public static object[] Combine(object[] array1, object[] array2)
        {            
            object[] newArray = new object[array1.Length + array2.Length];

            array1.CopyTo(newArray, 0);
            array2.CopyTo(newArray, array1.Length);

            return newArray;
        }

    }
}
