/*
 * A list of change requests that supports lookup by feature guid and an order-independent
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonInstall.Features
{
  public class FeatureChangeRequestCollection : Collection<FeatureChangeRequest>
  {
    public void AddRange(IEnumerable<FeatureChangeRequest> collection)
    {
      foreach (var item in collection)
        Add(item);
    }

    /// <summary>
    /// Returns the first request with the given guid, or null if none matches.
    /// </summary>
    public FeatureChangeRequest FindByGuid(Guid guid)
    {
      FeatureChangeRequest result = null;

      foreach (var item in this)
      {
        if (item.Guid == guid)
        {
          result = item;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// True when the counts are equal and every request here has a request in other with the same
    /// guid and change; order is ignored. For example, [A:Add, B:Remove] matches [B:Remove, A:Add].
    /// </summary>
    public bool SameAs(FeatureChangeRequestCollection other)
    {
      var result = Count == other.Count;

      if (result)
      {
        for (var index = 0; index < Count; index++)
        {
          var request = this[index];
          var otherRequest = other.FindByGuid(request.Guid);

          if (otherRequest == null || !request.SameAs(otherRequest))
          {
            result = false;
            break;
          }
        }
      }

      return result;
    }
  }
}
