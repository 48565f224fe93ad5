/*
 * Holds a four-sided border as left, top, right and bottom values, which the constructors assign
 * and the getters read back. Rotate gives the same border after the content is turned by a
 * quarter-turn step, and IsEmpty tests whether all four sides are zero. The DataMember fields
 * carry the values through data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Imaging {
    [Serializable]
    [DataContract(Namespace = "")]
    public struct Border {
        [DataMember] internal double left;
        [DataMember] internal double right;
        [DataMember] internal double top;
        [DataMember] internal double bottom;

        /// <summary>
        /// Gives the same value to all four sides.
        /// </summary>
        public Border(double all)
            : this(all, all, all, all) {
        }

        public Border(double left, double top, double right, double bottom) {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public double Left {
            get {
                return left;
            }
        }

        public double Right {
            get {
                return right;
            }
        }

        public double Top {
            get {
                return top;
            }
        }

        public double Bottom {
            get {
                return bottom;
            }
        }

        /// <summary>
        /// Each side moves to where it lands after a clockwise turn of the content. Example: left
        /// 1, top 2, right 3, bottom 4 turned 90 gives left 4, top 1, right 2, bottom 3. A value
        /// outside the four listed cases throws.
        /// </summary>
        public Border Rotate(Rotation rotation) {
            switch (rotation) {
                case Rotation.None:
                    return new Border(left, top, right, bottom);

                case Rotation.Clockwise90:
                    return new Border(bottom, left, top, right);

                case Rotation.Clockwise180:
                    return new Border(right, bottom, left, top);

                case Rotation.Clockwise270:
                    return new Border(top, right, bottom, left);

                default:
                    throw new ArgumentOutOfRangeException("rotation");
            }
        }

        /// <summary>
        /// The comparison with zero is exact, so a tiny rounding residue counts as not empty.
        /// </summary>
        public bool IsEmpty {
            get {
                return left == 0 && right == 0 && top == 0 && bottom == 0;
            }
        }
    }
}
