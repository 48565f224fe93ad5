/*
 * Edits a non-generic list in place until it holds the same elements as a goal list, comparing
 * items by reference with object ==. MakeSame walks both lists in step. At a mismatch,
 * FindNextSame searches growing offsets for the nearest point where the lists line up again and
 * reports whether goal elements must be inserted, list elements removed, or a run replaced. A
 * position equal to a list's Count acts as an end marker, and two end markers match, so reaching
 * both ends counts as agreement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fax.Collections
{
    public static class SomeIListExtensions
    {
        /// <summary>
        /// Example: list [a, c], goal [a, b, c]. At i = 1, c differs from b; FindNextSame finds
        /// list[1] equal to goal[2], so b is inserted at 1 and i jumps to 2. Positions 2 and then
        /// 3, both ends, match, and the loop stops.
        /// </summary>
        public static void MakeSame(this IList list, IList goal)
        {
            var i = 0;
            while (i <= list.Count && i <= goal.Count)
                if (Same(list, i, goal, i))
                    i++;
                else
                {
                    int next;
                    switch (FindNextSame(list, goal, i, out next))
                    {
                        case Action.Insert:
                            for (var j = i; j < next; j++)
                                list.Insert(j, goal[j]);
                            break;
                        case Action.Remove:
                            for (var j = i; j < next; j++)
                                list.RemoveAt(i);
                            break;
                        case Action.Replace:
                            for (var j = i; j < next; j++)
                            {
                                list.RemoveAt(j);
                                list.Insert(j, goal[j]);
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    i = next;
                }
        }

        private enum Action
        {
            Insert,
            Remove,
            Replace
        }

        /// <summary>
        /// For each offset j from 1, it tries in order: list[i] matching goal[i + j] (Insert),
        /// list[i + j] matching goal[i] (Remove), and the two lists matching at i + j (Replace).
        /// The first hit wins and next is i + j.
        /// </summary>
        private static Action FindNextSame(IList list, IList goal, int i, out int next)
        {
            for (; i < list.Count || i < goal.Count; i++)
                for (var j = 1; i + j <= list.Count || i + j <= goal.Count; j++)
                    if (i + j <= goal.Count && Same(list, i, goal, i + j))
                    {
                        next = i + j;
                        return Action.Insert;
                    }
                    else
                        if (i + j <= list.Count && Same(list, i + j, goal, i))
                        {
                            next = i + j;
                            return Action.Remove;
                        }
                        else
                            if (i + j <= list.Count && i + j <= goal.Count && Same(list, i + j, goal, i + j))
                            {
                                next = i + j;
                                return Action.Replace;
                            }
            throw new InvalidOperationException("Shouldn't have gotten here.");
        }

        /// <summary>
        /// Indexes may equal Count but not exceed it.
        /// </summary>
        private static bool Same(IList list, int listIndex, IList goal, int goalIndex)
        {
            if (listIndex > list.Count)
                throw new ArgumentOutOfRangeException("listIndex");
            if (goalIndex > goal.Count)
                throw new ArgumentOutOfRangeException("goalIndex");

            if (listIndex == list.Count) return goalIndex == goal.Count;
            if (goalIndex == goal.Count) return false;
            return list[listIndex] == goal[goalIndex];
        }
    }
}
