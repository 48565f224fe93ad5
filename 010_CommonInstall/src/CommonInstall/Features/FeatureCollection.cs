/*
 * Holds a list of sibling features: either the top-level set, which carries the install
 * environment, or one feature's subfeatures. Tree-wide operations work by delegating to each
 * feature. Finds, change requests, actions and tasks recurse through every feature's SubFeatures.
 * QuickSelect and ResetPrepared use GetHighestFeatureState to refuse work once anything is past
 * Prepared. SaveInstallState and LoadInstallState store every feature in one flat registry key,
 * keyed by guid, and check that no guid repeats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using TaskWizard;

namespace CommonInstall.Features
{
  [TypeConverter(typeof(FeatureCollectionTypeConverter))]
  [DebuggerDisplay("Count = {Count}")]
  public class FeatureCollection : Collection<Feature>
  {
    /// <summary>
    /// Only set through the constructor that takes it. Collections made with the parameterless
    /// constructor, including subfeature lists and query results, return null.
    /// </summary>
    private readonly CommonInstallEnvironment environment;

    public FeatureCollection()
    {
    }

    public FeatureCollection(CommonInstallEnvironment environment)
      : this()
    {
      this.environment = environment;
    }

    public bool CanQuickSelect
    {
      get { return GetHighestFeatureState() <= FeatureState.Prepared; }
    }

    public bool IsAnythingFullySetup
    {
      get { return GetFeaturesByState(FeatureState.Configured).Count > 0; }
    }

    public bool IsAnythingPartiallySetup
    {
      // Uses the non-short-circuit |, so both counts are always computed.
      get { return (GetFeaturesByState(FeatureState.Prepared).Count > 0) | (GetFeaturesByState(FeatureState.Installed).Count > 0); }
    }

    public bool Checked
    {
      get
      {
        var result = false;

        // Any checked feature makes the result true; an empty collection gives false.
        if (Count > 0)
        {
          foreach (var feature in this)
            result |= feature.Checked;
        }

        return result;
      }

      set
      {
        // Each assignment propagates through Feature.Checked to subfeatures and parents.
        foreach (var feature in this)
          feature.Checked = value;
      }
    }

    public CommonInstallEnvironment InstallEnvironment
    {
      get { return environment; }
    }

    public void QuickSelect(params Type[] featureTypes)
    {
      if (!CanQuickSelect)
        throw new Exception("Cannot use QuickSelect when any features are past the prepared state.");

      // Clears all prepared state and selections, then checks only the given types. A non-Feature
      // or unknown type throws after any earlier types in the list were already checked.
      ResetPrepared();
      Checked = false;

      foreach (var featureType in featureTypes)
      {
        if (!featureType.IsSubclassOf(typeof(Feature)))
          throw new ArgumentException("Types must be derived from Feature.", "featureTypes");

        var feature = Find(featureType);

        if (feature == null)
          throw new ArgumentException(String.Format("QuickSelect cannot find feature '{0}' in '{1}'. Perhaps you are running the wrong install. For example, the client install cannot be run on a server.", featureType, Items[0].Name));

        feature.Checked = true;
      }
    }

    public void ModifyChecked(string commaDelimitedCommandLineNames, bool check)
    {
      if (!String.IsNullOrEmpty(commaDelimitedCommandLineNames))
      {
        // For example, " Alerting, ,Other" yields "Alerting" and "Other" once empty entries are
        // dropped and the rest trimmed. An unknown name throws, leaving the names before it
        // already changed.
        var values = commaDelimitedCommandLineNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var value in values)
        {
          var commandLineName = value.Trim();
          var feature = FindByCommandLineName(commandLineName);

          if (feature == null)
            throw new Exception(String.Format("'{0}' is not a valid feature.", commandLineName));

          feature.Checked = check;
        }
      }
    }

    public FeatureState GetHighestFeatureState()
    {
      var result = FeatureState.None;

      // Checks from the highest state down, so the first match wins.
      if (GetFeaturesByState(FeatureState.Configured).Count > 0)
        result = FeatureState.Configured;
      else if (GetFeaturesByState(FeatureState.Installed).Count > 0)
        result = FeatureState.Installed;
      else if (GetFeaturesByState(FeatureState.Prepared).Count > 0)
        result = FeatureState.Prepared;

      return result;
    }

    public void AddRange(IEnumerable<Feature> collection)
    {
      foreach (var item in collection)
        Add(item);
    }

    public void ApplyActions(FeatureActions appliedActions)
    {
      foreach (var item in this)
        item.ApplyActions(appliedActions);
    }

    public FeatureCollection GetFeaturesByState(FeatureState state)
    {
      var result = new FeatureCollection();

      foreach (var feature in this)
      {
        // Descends only into features that match themselves; subfeatures of a feature in a
        // different state are not searched.
        if (feature.State == state)
        {
          result.Add(feature);

          var subResult = feature.SubFeatures.GetFeaturesByState(state);
          result.AddRange(subResult);
        }
      }

      return result;
    }

    public FeatureCollection GetFeaturesByAction(FeatureActions actions)
    {
      var result = new FeatureCollection();

      foreach (var feature in this)
      {
        if ((feature.RequiredActions & actions) != 0)
          result.Add(feature);

        // Unlike GetFeaturesByState, descends into every feature's subfeatures whether or not that
        // feature matched.
        var subResult = feature.SubFeatures.GetFeaturesByAction(actions);
        result.AddRange(subResult);
      }

      return result;
    }

    public FeatureCollection GetFeaturesBeingChanged()
    {
      var result = new FeatureCollection();

      foreach (var request in GetChangeRequests())
      {
        // Each request guid is looked up across the whole tree.
        var feature = Find(request.Guid);
        result.Add(feature);
      }

      return result;
    }

    public TaskCollection GetTasksByAction(FeatureActions actions)
    {
      var tasks = new TaskCollection();

      // Each collected feature's task list also includes tasks from its own descendants.
      foreach (var feature in GetFeaturesByAction(actions))
        tasks.AddOnceRange(feature.GetTasksByAction(actions));

      return tasks;
    }

    public FeatureActions GetRequiredActions()
    {
      var result = FeatureActions.None;

      foreach (var feature in this)
        result |= feature.RequiredActionsRecursive;

      return result;
    }

    public void ResetPrepared()
    {
      if (GetHighestFeatureState() > FeatureState.Prepared)
        throw new Exception("Cannot ResetPrepared when any feature is past the prepared state.");

      foreach (var feature in this)
        feature.ResetPrepared();
    }

    public FeatureChangeRequestCollection GetChangeRequests()
    {
      var requests = new FeatureChangeRequestCollection();

      // Each feature's list starts with its own request, so parents come before their subtrees.
      foreach (var feature in this)
        requests.AddRange(feature.GetChangeRequests());

      return requests;
    }

    public void SetChangeRequests(FeatureChangeRequestCollection requests)
    {
      foreach (var feature in this)
        feature.SetChangeRequests(requests);
    }

    public T Find<T>() where T : Feature
    {
      return (T)Find(typeof(T));
    }

    public Feature Find(Type featureType)
    {
      Feature result = null;

      foreach (var feature in this)
      {
        result = feature.Find(featureType);

        if (result != null)
          break;
      }

      return result;
    }

    public Feature Find(Guid guid)
    {
      Feature result = null;

      foreach (var feature in this)
      {
        result = feature.Find(guid);

        if (result != null)
          break;
      }

      return result;
    }

    public Feature FindByCommandLineName(string name)
    {
      Feature result = null;

      foreach (var feature in this)
      {
        result = feature.FindByCommandLineName(name);

        if (result != null)
          break;
      }

      return result;
    }

    public void SaveInstallState(string basePath)
    {
      // Guids are checked first, so two features cannot write to the same key.
      ValidateGuids();

      var registryPath = CreateRegistryPath(basePath);

      foreach (var feature in this)
      {
        feature.SaveInstallState(registryPath);
        // Subfeatures receive basePath rather than registryPath, so every feature at any depth
        // lands directly under basePath\Features\guid.
        feature.SubFeatures.SaveInstallState(basePath);
      }
    }

    public void LoadInstallState(string basePath, bool isUpgrade)
    {
      var registryPath = CreateRegistryPath(basePath);

      foreach (var feature in this)
      {
        feature.LoadInstallState(registryPath, isUpgrade);
        feature.SubFeatures.LoadInstallState(basePath, isUpgrade);
      }

      // Guids are checked after loading, whereas SaveInstallState checks them before writing.
      ValidateGuids();
    }

    public void ValidateGuids()
    {
      var guids = new List<Guid>();
      ValidateGuids(guids);
    }

    public void ValidateGuids(List<Guid> guids)
    {
      foreach (var feature in this)
        feature.ValidateGuids(guids);
    }

    private static string CreateRegistryPath(string registryPath)
    {
      registryPath = Path.Combine(registryPath, "Features");

      return registryPath;
    }
  }
}
