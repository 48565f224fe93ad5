/*
 * Models one node in a tree of installable features and tracks where it stands in a four-step
 * lifecycle (None, Prepared, Installed, Configured), together with the change the user asked for
 * (Add, Remove or None). RequiredActions turns state and requested change into the phase actions
 * still to run. GetTasksByAction asks subclasses for the tasks of those phases, and ApplyActions
 * advances the state once the actions have run. Checking or unchecking a feature goes through
 * SetRequestedChange, which pushes the change down to subfeatures and recomputes an implied change
 * for each ancestor. SaveInstallState and LoadInstallState persist state and requested change in
 * the registry, keyed by the feature guid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Fax.Applications;
using Fax.Metrics.Performance;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;
using TaskWizard;

namespace CommonInstall.Features
{
  [DebuggerDisplay("Name = {name}, Checked={Checked}, State = {state}, Requested Change = {requestedChange}")]
  public abstract class Feature
  {
    /// <summary>
    /// Relative path under the product base folder. If this file exists when no saved state is
    /// found, LoadInstallState marks a feature with the same name as EDCFeature for addition.
    /// </summary>
    private const string EDCMonFile = "EDC\\Bin\\EDCMon.exe";

    private readonly Guid guid;
    private readonly Feature parent;
    private readonly FeatureCollection subFeatures = new FeatureCollection();
    /// <summary>
    /// The collection that holds this feature. It is only consulted by root features (parent null),
    /// to reach the install environment.
    /// </summary>
    private readonly FeatureCollection siblings;
    /// <summary>
    /// When false, a parent being added does not pass its Add down to this feature; Remove and None
    /// still reach it.
    /// </summary>
    private bool autoAddWithParent = true;
    private string commandLineName;
    private string name;
    private FeatureChange requestedChange;
    private FeatureState state;
    private string description;
    private bool visible = true;

    protected Feature(Guid guid, Feature parent, FeatureCollection siblings)
    {
      this.guid = guid;
      this.parent = parent;
      this.siblings = siblings;
    }

    public string Name
    {
      [DebuggerStepThrough]
      get { return name; }
      [DebuggerStepThrough]
      protected set { name = value; }
    }

    public string Description
    {
      [DebuggerStepThrough]
      get { return description; }
      [DebuggerStepThrough]
      protected set { description = value; }
    }

    public string CommandLineName
    {
      [DebuggerStepThrough]
      get { return commandLineName; }
      [DebuggerStepThrough]
      protected set { commandLineName = value; }
    }

    public bool Visible
    {
      [DebuggerStepThrough]
      get { return visible; }
      [DebuggerStepThrough]
      set { visible = value; }
    }

    public Guid Guid
    {
      [DebuggerStepThrough]
      get { return guid; }
    }

    public Feature Parent
    {
      [DebuggerStepThrough]
      get { return parent; }
    }

    public FeatureCollection SubFeatures
    {
      [DebuggerStepThrough]
      get { return subFeatures; }
    }

    public FeatureState State
    {
      [DebuggerStepThrough]
      get { return state; }
    }

    public FeatureChange RequestedChange
    {
      [DebuggerStepThrough]
      get { return requestedChange; }
      // Goes through the same propagation as Checked, so setting this also updates parents and
      // subfeatures, and the value may be normalized first.
      set { SetRequestedChange(value, true, true); }
    }

    /// <summary>
    /// Maps state and requested change to the phases still to run. For example, Add from Prepared
    /// yields Install|Configure, and Remove from Installed yields Uninstall|Unprepare. Add from
    /// Configured, Remove from None, and any None request all yield None.
    /// </summary>
    public FeatureActions RequiredActions
    {
      get
      {
        var result = FeatureActions.None;

        if (requestedChange == FeatureChange.Add)
        {
          if (state == FeatureState.None)
            result = FeatureActions.Prepare | FeatureActions.Install | FeatureActions.Configure;

          if (state == FeatureState.Prepared)
            result = FeatureActions.Install | FeatureActions.Configure;

          if (state == FeatureState.Installed)
            result = FeatureActions.Configure;
        }

        else if (requestedChange == FeatureChange.Remove)
        {
          if (state == FeatureState.Configured)
            result = FeatureActions.Deconfigure | FeatureActions.Uninstall | FeatureActions.Unprepare;

          if (state == FeatureState.Installed)
            result = FeatureActions.Uninstall | FeatureActions.Unprepare;

          if (state == FeatureState.Prepared)
            result = FeatureActions.Unprepare;
        }

        return result;
      }
    }

    public FeatureActions RequiredActionsRecursive
    {
      // Includes every descendant's actions, so a parent reports phases that only its subfeatures
      // need.
      get { return RequiredActions | subFeatures.GetRequiredActions(); }
    }

    protected bool AutoAddWithParent
    {
      get { return autoAddWithParent; }
      set { autoAddWithParent = value; }
    }

    /// <summary>
    /// Lets a feature keep its own request when all its subfeatures are going away; otherwise
    /// GetImpliedChangeRequest asks for its removal.
    /// </summary>
    protected bool CanExistWithoutChildren { get; set; }

    public bool Checked
    {
      // Reflects the outcome once pending changes run: a configured feature counts unless it is
      // being removed, and any feature being added counts.
      get { return (state == FeatureState.Configured && requestedChange != FeatureChange.Remove) || requestedChange == FeatureChange.Add; }

      set
      {
        FeatureChange change;

        // Checking a feature that is already configured, or unchecking one never prepared, results
        // in no change request.
        if (value)
          change = state != FeatureState.Configured ? FeatureChange.Add : FeatureChange.None;
        else
          change = state == FeatureState.None ? FeatureChange.None : FeatureChange.Remove;

        SetRequestedChange(change, true, true);
      }
    }

    /// <summary>
    /// True when any direct subfeature's Checked differs from this feature's. A feature with no
    /// subfeatures is never partially checked.
    /// </summary>
    public bool PartiallyChecked
    {
      get
      {
        var result = false;

        foreach (var feature in subFeatures)
        {
          if (feature.Checked != Checked)
          {
            result = true;
            break;
          }
        }

        return result;
      }
    }

    public CommonInstallEnvironment InstallEnvironment
    {
      get
      {
        // Walks up to the root, whose sibling collection holds the environment.
        if (parent != null)
          return parent.InstallEnvironment;

        return siblings.InstallEnvironment;
      }
    }

    public void ApplyActions(FeatureActions appliedActions)
    {
      // Unprepare is always allowed through, so a Prepared feature being removed finishes on any
      // call. Intersecting with RequiredActions drops phases this feature does not need. For
      // example, with state None, request Add and applied actions Prepare, only Prepare remains,
      // so the state becomes Prepared and the request stays Add.
      var actions = (appliedActions | FeatureActions.Unprepare) & RequiredActions;

      if (actions != FeatureActions.None)
      {
        // The checks run in lifecycle order so one call can advance several steps; for example,
        // Configured with Deconfigure|Uninstall|Unprepare ends at None.
        var newState = state;

        if (newState == FeatureState.None && (actions & FeatureActions.Prepare) != 0)
          newState = FeatureState.Prepared;

        if (newState == FeatureState.Prepared && (actions & FeatureActions.Install) != 0)
          newState = FeatureState.Installed;

        if (newState == FeatureState.Installed && (actions & FeatureActions.Configure) != 0)
        {
          newState = FeatureState.Configured;
          // The request is cleared only when an end state is reached. Intermediate states keep
          // their request, which ValidateInstallState requires.
          requestedChange = FeatureChange.None;
        }

        if (newState == FeatureState.Configured && (actions & FeatureActions.Deconfigure) != 0)
          newState = FeatureState.Installed;

        if (newState == FeatureState.Installed && (actions & FeatureActions.Uninstall) != 0)
          newState = FeatureState.Prepared;

        if (newState == FeatureState.Prepared && (actions & FeatureActions.Unprepare) != 0)
        {
          newState = FeatureState.None;
          requestedChange = FeatureChange.None;
        }

        state = newState;
      }

      // Subfeatures get the original appliedActions, not the filtered set, so each one filters
      // against its own RequiredActions.
      using (ApplicationServices.Get<ProfilerProvider>(null).Record(String.Format("{0}.ApplyActions({1})", GetType().Name, appliedActions)))
        subFeatures.ApplyActions(appliedActions);
    }

    public void ResetPrepared()
    {
      // Subfeatures are reset first, so if this feature is past Prepared it throws after its
      // subfeatures have already been reset.
      subFeatures.ResetPrepared();

      // Relies on FeatureState ordering, in which Installed and Configured compare above Prepared.
      if (state > FeatureState.Prepared)
        throw new Exception("Cannot ResetPrepared when a feature is past the prepared state.");

      state = FeatureState.None;
      requestedChange = FeatureChange.None;
    }

    public FeatureChangeRequestCollection GetChangeRequests()
    {
      using (ApplicationServices.Get<ProfilerProvider>(null).Record(String.Format("{0}.GetChangeRequests()", GetType().Name)))
      {
        var requests = subFeatures.GetChangeRequests();

        if (requestedChange != FeatureChange.None)
        {
          var request = new FeatureChangeRequest(guid, RequestedChange);
          // Inserted at the front so a feature's request comes before those of its subfeatures.
          requests.Insert(0, request);
        }

        return requests;
      }
    }

    public void SetChangeRequests(FeatureChangeRequestCollection requests)
    {
      subFeatures.SetChangeRequests(requests);

      // A feature with no matching request keeps its current requested change.
      var request = requests.FindByGuid(guid);

      if (request != null)
        requestedChange = request.Change;
    }

    private void SetRequestedChange(FeatureChange change, bool updateParent, bool updateChildren)
    {
      // A feature halfway through (Prepared or Installed) keeps its pending request instead of
      // dropping to None, which ValidateInstallState would reject.
      if (change == FeatureChange.None && state != FeatureState.None && state != FeatureState.Configured)
        change = requestedChange;

      var newRequestedChange = change;

      // Requests that would change nothing are stored as None: Add on a Configured feature, and
      // Remove on a feature at None.
      if ((change == FeatureChange.Add && state == FeatureState.Configured) || (change == FeatureChange.Remove && state == FeatureState.None))
        newRequestedChange = FeatureChange.None;

      requestedChange = newRequestedChange;

      if (updateParent && parent != null)
      {
        // The parent is updated without pushing the change back down (updateChildren false), and
        // children are updated without climbing back up, so propagation does not loop.
        var impliedChangeRequest = parent.GetImpliedChangeRequest();
        parent.SetRequestedChange(impliedChangeRequest, true, false);
      }

      if (updateChildren)
      {
        foreach (var feature in subFeatures)
        {
          // Children receive the change before normalization, so each normalizes against its own
          // state. Only Add is filtered by AutoAddWithParent.
          if (change == FeatureChange.Add)
          {
            if (feature.AutoAddWithParent)
              feature.SetRequestedChange(change, false, true);
          }
          else
            feature.SetRequestedChange(change, false, true);
        }
      }
    }

    /// <summary>
    /// Derives the parent's request from its subfeatures. If any subfeature is being added, the
    /// result is Add (or None if already Configured). If no subfeature will remain and
    /// CanExistWithoutChildren is false, the result is Remove (or None if already at None).
    /// Otherwise the current request is kept.
    /// </summary>
    private FeatureChange GetImpliedChangeRequest()
    {
      FeatureChange result;

      if (AreAnySubfeaturesBeingAdded())
        result = state == FeatureState.Configured ? FeatureChange.None : FeatureChange.Add;
      else if (!WillAnySubfeaturesRemain() && !CanExistWithoutChildren)
        result = state == FeatureState.None ? FeatureChange.None : FeatureChange.Remove;
      else
        result = requestedChange;

      return result;
    }

    private bool AreAnySubfeaturesBeingAdded()
    {
      var result = false;

      foreach (var feature in subFeatures)
      {
        if (feature.requestedChange == FeatureChange.Add)
        {
          result = true;
          break;
        }
      }

      return result;
    }

    private bool WillAnySubfeaturesRemain()
    {
      // Counts subfeatures that are at None or being removed. The method returns true when at
      // least one subfeature is neither. A feature with no subfeatures gets false, because 0 < 0
      // is false.
      var remainingCount = 0;

      foreach (var feature in subFeatures)
      {
        if (feature.state == FeatureState.None || feature.requestedChange == FeatureChange.Remove)
          remainingCount++;
      }

      return remainingCount < subFeatures.Count;
    }

    public void SaveInstallState(string registryPath)
    {
      // Validation runs before writing, so an inconsistent state is never saved.
      ValidateInstallState();

      // Values are written under the key registryPath\guid.
      registryPath = ConstructRegistryPath(registryPath);

      RegistryUtil.SetValue(registryPath, "Class", GetType().Name);
      RegistryUtil.SetValue(registryPath, "State", state);
      RegistryUtil.SetValue(registryPath, "RequestedChange", requestedChange);
    }

    public void LoadInstallState(string registryPath, bool isUpgrade)
    {
      registryPath = ConstructRegistryPath(registryPath);

      if (RegistryUtil.Exists(registryPath))
      {
        state = RegistryUtil.GetValue(registryPath, "State", FeatureState.None);
        requestedChange = RegistryUtil.GetValue(registryPath, "RequestedChange", FeatureChange.None);

        if (isUpgrade)
        {
          // On upgrade, Installed or Configured features are reset to None with Add, so they are
          // installed and configured again.
          if (state == FeatureState.Configured || state == FeatureState.Installed)
          {
            state = FeatureState.None;
            requestedChange = FeatureChange.Add;
          }
        }
      }
      else
      {
        // With no saved key, a feature whose Name equals that of a new EDCFeature is requested for
        // addition if EDCMonFile exists under the base folder. Every other feature starts at None
        // with no request.
        if (Name == new EDCFeature(null, null).Name)
        {
          if (File.Exists(Path.Combine(ProductInfo.GetBaseFolder(""), EDCMonFile)))
          {
            state = FeatureState.None;
            requestedChange = FeatureChange.Add;
          }
          else
          {
            state = FeatureState.None;
            requestedChange = FeatureChange.None;
          }
        }
        else
        {
          state = FeatureState.None;
          requestedChange = FeatureChange.None;
        }
      }

      ValidateInstallState();
    }

    private void ValidateInstallState()
    {
      if (state == FeatureState.Prepared || state == FeatureState.Installed)
      {
        if (requestedChange == FeatureChange.None)
          throw new Exception(String.Format("Invalid install state for feature '{0}' (state is {1} and requestedChange is {2} so state will never change).", name, state, requestedChange));
      }
    }

    public T Find<T>() where T : Feature
    {
      // Searches depth-first, this feature first, and matches only the exact type, not subclasses.
      // Returns null when nothing matches, so the cast yields null.
      return (T)Find(typeof(T));
    }

    public Feature Find(Type featureType)
    {
      Feature result;

      if (GetType() == featureType)
        result = this;
      else
        result = subFeatures.Find(featureType);

      return result;
    }

    public Feature Find(Guid targetGuid)
    {
      Feature result;

      if (guid == targetGuid)
        result = this;
      else
        result = subFeatures.Find(targetGuid);

      return result;
    }

    public Feature FindByCommandLineName(string searchName)
    {
      Feature result;

      // The comparison is case-insensitive.
      if (String.Compare(searchName, commandLineName, true) == 0)
        result = this;
      else
        result = subFeatures.FindByCommandLineName(searchName);

      return result;
    }

    public void ValidateGuids()
    {
      var guids = new List<Guid>();
      ValidateGuids(guids);
    }

    /// <summary>
    /// The same list is passed through the whole tree, so a guid repeated anywhere in it throws.
    /// </summary>
    public void ValidateGuids(List<Guid> guids)
    {
      if (guids.Contains(guid))
        throw new Exception(String.Format("Multiple features are using guid {0}.", guid));

      guids.Add(guid);

      subFeatures.ValidateGuids(guids);
    }

    private string ConstructRegistryPath(string registryPath)
    {
      registryPath = Path.Combine(registryPath, guid.ToString());

      return registryPath;
    }

    public TaskCollection GetTasksByAction(FeatureActions actions)
    {
      return GetTasksByAction(actions, true);
    }

    /// <summary>
    /// Tasks are gathered in this order: this feature's phase tasks, then the tasks of descendants
    /// that need any of the actions, then this feature's post-phase tasks. Post hooks therefore
    /// follow subfeature tasks. Unprepare adds no tasks here.
    /// </summary>
    public TaskCollection GetTasksByAction(FeatureActions actions, bool recurse)
    {
      using (ApplicationServices.Get<ProfilerProvider>(null).Record(String.Format("{0}.GetTasksByAction({1}, {2})", GetType().Name, actions, recurse)))
      {
        var tasks = new TaskCollection();

        if ((actions & FeatureActions.Prepare) != 0)
          AddPreparationTasks(tasks);

        if ((actions & FeatureActions.Install) != 0)
          AddInstallationTasks(tasks);

        if ((actions & FeatureActions.Configure) != 0)
          AddConfigurationTasks(tasks);

        if ((actions & FeatureActions.Deconfigure) != 0)
          AddDeconfigurationTasks(tasks);

        if ((actions & FeatureActions.Uninstall) != 0)
          AddUninstallationTasks(tasks);

        if (recurse)
        {
          foreach (var feature in subFeatures.GetFeaturesByAction(actions))
          {
            var featureTasks = feature.GetTasksByAction(actions);
            tasks.AddOnceRange(featureTasks);
          }
        }

        if ((actions & FeatureActions.Prepare) != 0)
          AddPostPreparationTasks(tasks);

        if ((actions & FeatureActions.Install) != 0)
          AddPostInstallationTasks(tasks);

        if ((actions & FeatureActions.Configure) != 0)
          AddPostConfigurationTasks(tasks);

        if ((actions & FeatureActions.Deconfigure) != 0)
          AddPostDeconfigurationTasks(tasks);

        if ((actions & FeatureActions.Uninstall) != 0)
          AddPostUninstallationTasks(tasks);

        return tasks;
      }
    }

    protected virtual void AddPreparationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddInstallationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddConfigurationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddDeconfigurationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddUninstallationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddPostPreparationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddPostInstallationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddPostConfigurationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddPostDeconfigurationTasks(TaskCollection tasks)
    {
    }

    protected virtual void AddPostUninstallationTasks(TaskCollection tasks)
    {
    }

    public FeatureCollection GetSubFeaturesByVisible(bool visibleValue)
    {
      var featureCollection = new FeatureCollection();

      // Only direct subfeatures are checked; deeper descendants are not included.
      foreach (var feature in subFeatures)
      {
        if (feature.visible == visibleValue)
          featureCollection.Add(feature);
      }

      return featureCollection;
    }
  }
}
