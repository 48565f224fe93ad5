/*
 * Runs a deployment and reports its progress to a dialog. Each action first reads its data from
 * the source host, then each target server gets all actions in turn, with Detail and the progress
 * values updated at every step. A failure on the source aborts the whole run, while a failure on a
 * target is recorded and skips only that server's remaining actions. At the end it shows one
 * result message, closes the dialog and asks the application to shut down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using DeploySettings.Deployment;
using Fax.Localization;
using Fax.Text;
using Fax.XamlTools;

namespace DeploySettings
{
    public class DeployActionsModel : ModelBase
    {
        private readonly string host;
        private int maximumProgressValue;
        private int currentProgressValue;
        private readonly List<DeploymentAction> actions;
        private readonly List<string> targetServerNames;

        public int MaximumProgressValue
        {
            get { return maximumProgressValue; }
            private set
            {
                maximumProgressValue = value;
                DoPropertyChanged(() => MaximumProgressValue);
            }
        }
        public int CurrentProgressValue
        {
            get { return currentProgressValue; }
            private set
            {
                currentProgressValue = value;
                DoPropertyChanged(() => CurrentProgressValue);
            }
        }

        public DeployActionsModel(string host, IEnumerable<string> serverNames, string serviceName)
        {
            this.host = host;
            Buttons = DialogButtons.None;
            actions = DeploymentActionGenerator.GetActions(serviceName);
            targetServerNames = serverNames.ToList();
            // One step per action for the source plus one per action for each target: 3 actions
            // and 2 targets give 3 * (2 + 1) = 9.
            MaximumProgressValue = actions.Count * (targetServerNames.Count + 1);
        }

        /// <summary>
        /// Declared async void, so every exception is caught inside; callers cannot await it or
        /// observe a failure.
        /// </summary>
        public async void Run()
        {
            var title = new LocalizedString(GetType(), "ResultMessage.Caption", "Settings Deployment");

            try
            {
                foreach (var action in actions)
                {
                    Detail = String.Format("{0}: {1}", host, action.SourceActionDescription);
                    try
                    {
                        await action.DoSourceAction(host);
                    }
                    catch (Exception ex)
                    {
                        // Wrapping sends any source failure to the outer catch, which stops the
                        // run before any target is touched.
                        throw new Exception(new LocalizedString(GetType(), "SourceActionError", "Unable to read {0} from {1}", action.DisplayName, host), ex);
                    }

                    CurrentProgressValue++;
                }

                var errors = new StringBuilder();
                foreach (var serverName in targetServerNames)
                {
                    // Counts the actions already completed on this server, to size the progress
                    // jump if one fails.
                    var steps = 0;
                    foreach (var action in actions)
                    {
                        Detail = String.Format("{0}: {1}", serverName, action.TargetActionDescription);
                        try
                        {
                            await action.DoTargetAction(serverName);
                        }
                        catch (Exception ex)
                        {
                            errors.AppendLine(new LocalizedString(GetType(), "TargetActionError", "{0}: Unable to deploy {1} to {2}: {3}", serverName, action.DisplayName, serverName, ex.Message));
                            // Advances past the failed action and the ones skipped after it: with
                            // 3 actions and a failure at the second, steps is 1 and progress rises
                            // by 2, so the server still accounts for all 3 steps.
                            CurrentProgressValue = CurrentProgressValue + (actions.Count - steps);
                            break;
                        }

                        CurrentProgressValue++;
                        steps++;
                    }
                }

                if (errors.Length > 0)
                {
                    MessageBox.Show(new LocalizedString(GetType(), "ResultMessage.Failure", "Settings deployment failed for the following servers and reasons:\n\n{0}", errors), title);
                }
                else
                {
                    MessageBox.Show(new LocalizedString(GetType(), "ResultMessage.Success", "Settings deployed successfully."), title);
                }

                CloseDialog(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(new LocalizedString(GetType(), "UnexpectedDeployementError", "An unexpected error was encountered deploying settings.\n\n{0}", ExceptionFormatter.FormatUser(ex)), title);
                CloseDialog(false);
            }

            // Reached on both the success and the failure path, after the dialog is closed, and
            // ends the application.
            App.Model.DeploymentCompleted();
        }


        public string Detail
        {
            get { return detail; }
            private set
            {
                detail = value;
                DoPropertyChanged(() => Detail);
            }
        }
        private string detail;
    }
}
