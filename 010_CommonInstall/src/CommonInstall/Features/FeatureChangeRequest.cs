/*
 * Pairs a feature guid with a requested change, the unit that Feature.GetChangeRequests produces
 * and SetChangeRequests consumes. SameAs treats two requests as equal when both guid and change
 * match.
 */
using System;
using System.Diagnostics;

namespace CommonInstall.Features
{
  public class FeatureChangeRequest
  {
    private FeatureChange change;
    private Guid guid;

    public FeatureChangeRequest()
    {
    }

    public FeatureChangeRequest(Guid featureGuid, FeatureChange change)
    {
      guid = featureGuid;
      this.change = change;
    }

    public Guid Guid
    {
      [DebuggerStepThrough]
      get { return guid; }
      [DebuggerStepThrough]
      set { guid = value; }
    }

    public FeatureChange Change
    {
      [DebuggerStepThrough]
      get { return change; }
      [DebuggerStepThrough]
      set { change = value; }
    }

    public bool SameAs(FeatureChangeRequest other)
    {
      return guid == other.Guid && change == other.change;
    }
  }
}
