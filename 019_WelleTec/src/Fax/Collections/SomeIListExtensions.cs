/*
 * Edits a non-generic list in place toward a goal list by walking both from the front, keeping
 * elements that match position for position and, at each mismatch, searching for the nearest
 * offset where the two line up again. Depending on how they realign, it inserts goal elements,
 * removes list elements or overwrites a run, then resumes after that run. Elements match only by
 * reference, because the IList indexers return object.
 */
using System;
using System.Collections;

namespace Fax.Collections
{
   public static class SomeIListExtensions
   {
      public static void MakeSame(this IList list, IList goal)
      {
         int i = 0;
         // Both indices may equal the counts because Same treats Count as an end marker; once both
         // lists are at their end they match, i passes the counts and the loop stops.
         while (i <= list.Count && i <= goal.Count)
         {
            if (Same(list, i, goal, i))
            {
               ++i;
               continue;
            }

            int j;
            // Example: list a, b, c against goal a, x, b, c mismatch at 1; goal[2] is b, the same
            // as list[1], so Insert is chosen with j = 2 and x goes in at 1.
            Action action = FindNextSame(list, goal, i, out j);

            switch (action)
            {
               case Action.Insert:
                  for (int k = i; k < j; k++)
                  {
                     list.Insert(k, goal[k]);
                  }
                  break;
               case Action.Remove:
                  for (int k = i; k < j; k++)
                  {
                     list.RemoveAt(i);
                  }
                  break;
               case Action.Replace:
                  for (int k = i; k < j; k++)
                  {
                     list.RemoveAt(k);
                     list.Insert(k, goal[k]);
                  }
                  break;
               default:
                  throw new ArgumentOutOfRangeException();
            }
            i = j;
         }
      }

      static Action FindNextSame(IList list, IList goal, int i, out int next)
      {
         for (; i < list.Count || i < goal.Count; i++)
         {
            for (int o = 1; i + o <= list.Count || i + o <= goal.Count; o++)
            {
               if (i + o <= goal.Count && Same(list, i, goal, i + o))
               {
                  next = i + o;
                  return Action.Insert;
               }
               if (i + o <= list.Count && Same(list, i + o, goal, i))
               {
                  next = i + o;
                  return Action.Remove;
               }
               if (i + o <= list.Count && i + o <= goal.Count && Same(list, i + o, goal, i + o))
               {
                  next = i + o;
                  return Action.Replace;
               }
            }
         }
         throw new InvalidOperationException("Shouldn't have gotten here.");
      }

      static bool Same(IList list, int listIndex, IList goal, int goalIndex)
      {
         if (listIndex > list.Count)
         {
            throw new ArgumentOutOfRangeException("listIndex");
         }
         if (goalIndex > goal.Count)
         {
            throw new ArgumentOutOfRangeException("goalIndex");
         }

         // Count acts as an end position: two ends match, an end against an element does not.
         if (listIndex == list.Count)
         {
            return goalIndex == goal.Count;
         }
         if (goalIndex == goal.Count)
         {
            return false;
         }

         return list[listIndex] == goal[goalIndex];
      }

      enum Action
      {
         Insert,
         Remove,
         Replace
      }
   }

}
