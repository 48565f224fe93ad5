/*
 * Backs a fax cover sheet form for an Outlook mail item. Six sender settings are wrapped in
 * StandardTextProperty objects whose getters and setters read and write named user properties on
 * the item, so every setter here writes straight through to it. The constructor loads the server's
 * cover sheet list and then fills the fields, either from the server user and group records when
 * the item's state is RF_NEW or from what the item already stores. It then applies the server's
 * required-field flags and finally any registry defaults. The selected sheet is kept twice, as an
 * index into the loaded list and as a name on the item, and the IsCoverSheetChecked and
 * CoverSheetSelectedIndex setters rebuild the name from the index, so the index must be right
 * before either runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;

using Fax.XamlTools;
using Fax.Localization;

using Outlook2010Tools;
using WelleTec.Api.Client;
using System.Collections.ObjectModel;

namespace OutlookAddInControls.Models
{
    public class CoverSheetModel : ModelBase
    {
        #region Private data members ...
        /// <summary>
        /// Each of these six wraps one mail item user property with a getter, a setter and a label.
        /// The first four also get a maximum length in the constructor, and the public string
        /// properties below only pass through to their Value.
        /// </summary>
        private StandardTextProperty SenderFromNameProperty;
        private StandardTextProperty SenderFaxNumberProperty;
        private StandardTextProperty SenderVoiceNumberProperty;
        private StandardTextProperty SenderCompanyFaxNumberProperty;
        private StandardTextProperty SenderCoverSheetSelectedProperty;
        private StandardTextProperty SenderCoverSheetCheckedProperty;

        /// <summary>
        /// Shared loop counter for every sheet scan in the constructor and LoadDefaultSettings.
        /// After a loop it equals the sheet count, so its value means nothing between loops.
        /// </summary>
        private int coverSheetIndex;

        // Currently selected coversheet
        private int coverSheetSelectedIndex;
        /// <summary>
        /// Backing list for CoverSheetOptions, filled in the same order as coverSheets so a
        /// position chosen in it can serve directly as coverSheetSelectedIndex.
        /// </summary>
        private ObservableCollection<String> coverSheetFileNames;
        private CoverSheets coverSheets;

        /// <summary>
        /// mayChangeFcs is set in both state branches of the constructor, groupMustHaveCover only
        /// for RF_NEW items; both stay false when the user cannot be loaded.
        /// </summary>
        private bool mayChangeFcs;
        private bool groupMustHaveCover;
        /// <summary>
        /// Local copy of the checkbox; the mail item copy is SenderCoverSheetChecked, and within
        /// this class only the IsCoverSheetChecked setter keeps the two in step.
        /// </summary>
        private bool isCoverSheetChecked;

        /// <summary>
        /// Group edit rights, set only for RF_NEW items; they stay false otherwise, and also when
        /// the user has no group.
        /// </summary>
        private bool canEditFromName;
        private bool canEditPrivateFaxNum;
        private bool canEditGeneralFaxNum;

        /// <summary>
        /// Every StandardTextProperty getter and setter closes over this field, so it must be
        /// assigned before those properties are built.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.MailItem rfMailItem;

        private readonly WelleTecServerConnection rfServer;
        #endregion


        /// <summary>
        /// Constructor for the cover sheet model.
        /// </summary>
        /// <param name="outlookItem">The associated outlook mail-item object</param>
        public CoverSheetModel(object outlookItem, WelleTecServerConnection conn)
        {
            // The cast throws InvalidCastException for any object that is not a MailItem, before
            // any property exists.
            rfMailItem  = (Microsoft.Office.Interop.Outlook.MailItem)outlookItem;
            rfServer    = conn;

            SenderFromNameProperty =
                new StandardTextProperty(this, () => SenderFromName, () => rfMailItem.UserProperties["RFFromName"].Value.ToString(), (value) => rfMailItem.UserProperties["RFFromName"].Value = value, new LocalizedString(GetType(), "RFFromName", "From Name"));

            SenderFaxNumberProperty =
                new StandardTextProperty(this, () => SenderFaxNumber, () => rfMailItem.UserProperties["RFPersonalFaxNumber"].Value.ToString(), (value) => rfMailItem.UserProperties["RFPersonalFaxNumber"].Value = value, new LocalizedString(GetType(), "RFPersonalFaxNumber", "From Fax Number"));

            SenderVoiceNumberProperty =
                new StandardTextProperty(this, () => SenderVoiceNumber, () => rfMailItem.UserProperties["RFPersonalVoiceNumber"].Value.ToString(), (value) => rfMailItem.UserProperties["RFPersonalVoiceNumber"].Value = value, new LocalizedString(GetType(), "RFPersonalVoiceNumber", "From Voice Number"));

            SenderCompanyFaxNumberProperty =
                new StandardTextProperty(this, () => SenderCompanyFaxNumber, () => rfMailItem.UserProperties["RFGeneralFaxNumber"].Value.ToString(), (value) => rfMailItem.UserProperties["RFGeneralFaxNumber"].Value = value, new LocalizedString(GetType(), "RFGeneralFaxNumber", "From Company Fax Number"));

            SenderCoverSheetSelectedProperty =
                new StandardTextProperty(this, () => SenderCoverSheetSelected, () => rfMailItem.UserProperties["RFFCSFile"].Value.ToString(), (value) => rfMailItem.UserProperties["RFFCSFile"].Value = value, new LocalizedString(GetType(), "RFFCSFile", "Cover Sheet"));

            SenderCoverSheetCheckedProperty =
                new StandardTextProperty(this, () => SenderCoverSheetChecked, () => rfMailItem.UserProperties["RFSendFCS"].Value.ToString(), (value) => rfMailItem.UserProperties["RFSendFCS"].Value = value, new LocalizedString(GetType(), "RFSendFCS", "Use Cover Sheet"));

            SenderFromNameProperty.MaximumLength = 59;
            SenderFaxNumberProperty.MaximumLength = 31;
            SenderVoiceNumberProperty.MaximumLength = 30;
            SenderCompanyFaxNumberProperty.MaximumLength = 31;

            // The {System Default} entry is added before the options list is built, so it shows in
            // CoverSheetOptions and can be matched like any sheet loaded from the server.
            this.coverSheets = rfServer.Server.LoadCoverSheets();
            this.coverSheets.AddFile(new LocalizedString(GetType(), "SystemDefaultCoverSheetLabel", "{System Default}"), WelleTec.Api.Common.LogicalDirectory.FCS, null, "");
            // Index 0 is the fallback for every later name match that finds nothing.
            coverSheetSelectedIndex = 0;

            this.CoverSheetOptions = new ObservableCollection<string>();

            // Options show RemoteNameExtension while matching and storing use
            // RemoteShortNameExtension, so the list position, not the displayed text, links a
            // choice to its sheet.
            for (coverSheetIndex = 0; coverSheetIndex < this.coverSheets.Count; ++coverSheetIndex)
            {
                this.CoverSheetOptions.Add(this.coverSheets[coverSheetIndex].RemoteNameExtension);
            }

            User senderUserInfo;

            // If the user cannot be loaded, by exception or by a null result, the constructor
            // returns here: the fields keep what the mail item holds, and SetRequiredFields,
            // LoadDefaultSettings and every RegisterPropertyDependency call below are skipped.
            try
            {
                senderUserInfo = rfServer.Server.LoadUser(conn.Username);
            }
            catch (Exception)
            {
                return;
            }

            if (senderUserInfo == null)
                return;

            // Use user's default information:
            if (string.CompareOrdinal((string)rfMailItem.UserProperties["RFState"].Value.ToString(), "RF_NEW") == 0)
            {
                // Only items still in the RF_NEW state are filled from the server user record; any
                // other item keeps the values stored on it earlier.
                coverSheetSelectedIndex = 0;
                string shortRemoteExt = senderUserInfo.CoverModelName.ToLower(); // use model name to extract short-name-extension

                // The loop does not stop at a match, so if several sheets share a short name the
                // last one wins. For a model name MEMO and a sheet whose short name is memo, the
                // index moves to that sheet.
                for (coverSheetIndex = 0; coverSheetIndex < this.coverSheets.Count; ++coverSheetIndex)
                {
                    if (string.Compare(this.coverSheets[coverSheetIndex].RemoteShortNameExtension, shortRemoteExt, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        coverSheetSelectedIndex = coverSheetIndex;
                        // Overwritten by the later assignments below.
                        SenderCoverSheetSelected = this.coverSheets[coverSheetSelectedIndex].RemoteShortNameExtension;       
                    }
                }

                // These setters write through to the mail item user properties at once, replacing
                // whatever the new item held.
                SenderFromName = senderUserInfo.FromName;
                SenderFaxNumber = senderUserInfo.PersonalFaxNum;
                SenderVoiceNumber = senderUserInfo.PersonalVoiceNum;
                SenderCompanyFaxNumber = senderUserInfo.GeneralFaxNum;
                // If no sheet matched, the index stays 0, the first sheet loaded.
                SenderCoverSheetSelected = senderUserInfo.CoverModelName;

                // A user without a group (GroupID 0) gets null: no forced cover, no group sheet and
                // no group edit rights.
                Group userGroup = rfServer.Server.LoadGroup(senderUserInfo.GroupID);
                groupMustHaveCover = userGroup != null && userGroup.GroupMustHaveCover;

                // Empty here means the user has no cover sheet of its own.
                if (SenderCoverSheetSelected.Length <= 0 && userGroup != null)
                {
                    SenderCoverSheetSelected = userGroup.GroupFCS;
                }

                // Either the user's own cover setting or a group that forces a cover turns the box
                // on; only when both are false is it off.
                if(senderUserInfo.Cover || this.groupMustHaveCover)
                {
                    isCoverSheetChecked = true;
                }
                else
                {
                    isCoverSheetChecked = false;
                }

                this.mayChangeFcs = senderUserInfo.AllowChangeCover;

                // The setter stores the checkbox on the mail item as "1" or "0" (the non-new
                // branch and the registry load read it back by comparing with "1") and, now that
                // the box is set, the sheet name at the index found above.
                IsCoverSheetChecked = isCoverSheetChecked;

                // Each right is false unless a group was loaded and grants it; the GroupCan
                // getters below return the negation of these fields.
                this.canEditFromName = userGroup != null && userGroup.EditFromName;
                this.canEditGeneralFaxNum = userGroup != null && userGroup.EditGeneralFromFaxNumber;
                this.canEditPrivateFaxNum = userGroup != null && userGroup.EditPrivateFromFaxNumber;

                RegisterPropertyDependency(() => this.ValidityBackground, () => IsValid);
                RegisterPropertyDependency(() => this.MayChangeFcs, () => IsCoverSheetChecked);
            }
            else
            {
                // For an item saved earlier, the stored sheet name is turned back into an index so
                // the setter below writes the same sheet again.
                for (coverSheetIndex = 0; coverSheetIndex < this.coverSheets.Count; ++coverSheetIndex)
                {
                    // Case-insensitive match against the stored name; with no match the index
                    // stays 0.
                    if (string.Equals(this.coverSheets[coverSheetIndex].RemoteShortNameExtension, SenderCoverSheetSelected, StringComparison.OrdinalIgnoreCase))
                    {
                        coverSheetSelectedIndex = coverSheetIndex;
                    }
                }

                // The setter rebuilds RFFCSFile from the index. With the box on, a stored name
                // that differs only in case comes back in the list's case, and one that matches
                // nothing becomes the first sheet's name; with the box off the name becomes empty.
                IsCoverSheetChecked = (SenderCoverSheetChecked == "1");

                // Permission comes from the current server user record even for an item saved
                // earlier.
                this.mayChangeFcs = senderUserInfo.AllowChangeCover;

                RegisterPropertyDependency(() => this.ValidityBackground, () => IsValid);
                RegisterPropertyDependency(() => this.MayChangeFcs, () => IsCoverSheetChecked);
            }

            // Required fields
            SetRequiredFields();

            // Load the registry defaults 
            LoadDefaultSettings();

            // Provide easy weight-related bindings
            RegisterPropertyDependency(() => SenderFromNameRequiredWeight, () => SenderFromNameProperty.IsRequired);
            // Each weight depends on its IsRequired flag, which SetRequiredFields has already set
            // by this point.
            RegisterPropertyDependency(() => SenderFaxNumberRequiredWeight, () => SenderFaxNumberProperty.IsRequired);
            RegisterPropertyDependency(() => SenderVoiceNumberRequiredWeight, () => SenderVoiceNumberProperty.IsRequired);
            RegisterPropertyDependency(() => SenderCompanyFaxNumberRequiredWeight, () => SenderCompanyFaxNumberProperty.IsRequired);
        }

        /// <summary>
        /// Load the registry settings for the sender. (General Info using cover sheet info)
        /// </summary>
        public void LoadDefaultSettings()
        {
            // Nothing in this class writes the DefaultSettings key; unless it reads as "1" the
            // method changes nothing.
            if (OutlookRegistryInfo.ReadRegistryKey("DefaultSettings") == "1")
            {
                // Remove any validation requirements so any text can be input
                bool SenderFromNameLocal = SenderFromNameProperty.IsRequired;
                // The flags saved here are the ones the constructor's earlier SetRequiredFields
                // call set; restoring them at the end keeps those server requirements after the
                // registry values are written.
                bool SenderFaxNumberLocal = SenderFaxNumberProperty.IsRequired;
                bool SenderVoiceNumberLocal = SenderVoiceNumberProperty.IsRequired;
                bool SenderCompanyFaxNumberLocal = SenderCompanyFaxNumberProperty.IsRequired;
                bool SenderCoverSheetSelectedLocal = SenderCoverSheetSelectedProperty.IsRequired;

                SenderFromNameProperty.IsRequired = false;
                SenderFaxNumberProperty.IsRequired = false;
                SenderVoiceNumberProperty.IsRequired = false;
                SenderCompanyFaxNumberProperty.IsRequired = false;
                SenderCoverSheetSelectedProperty.IsRequired = false;

                // A null read becomes an empty string, so each field is overwritten even when
                // nothing was saved for it.
                SenderFromName = OutlookRegistryInfo.ReadRegistryKey("SenderFromName") ?? string.Empty;
                SenderFaxNumber = OutlookRegistryInfo.ReadRegistryKey("SenderFaxNumber") ?? string.Empty;
                SenderVoiceNumber = OutlookRegistryInfo.ReadRegistryKey("SenderVoiceNumber") ?? string.Empty;
                SenderCompanyFaxNumber = OutlookRegistryInfo.ReadRegistryKey("SenderCompanyFaxNumber") ?? string.Empty;
                SenderCoverSheetSelected = OutlookRegistryInfo.ReadRegistryKey("SenderCoverSheetSelected") ?? string.Empty;
                // A null read for the checkbox defaults to checked.
                string isCoverSheetChecked = OutlookRegistryInfo.ReadRegistryKey("IsCoverSheetChecked") ?? "1";

                // The saved sheet name is matched to restore its index.
                if(SenderCoverSheetSelected != String.Empty)
                {
                    // With no match, or with an empty saved name, the index keeps its value from
                    // the constructor.
                    for (coverSheetIndex = 0; coverSheetIndex < this.coverSheets.Count; ++coverSheetIndex)
                    {
                        if (string.Equals(this.coverSheets[coverSheetIndex].RemoteShortNameExtension, SenderCoverSheetSelected, StringComparison.OrdinalIgnoreCase))
                        {
                            coverSheetSelectedIndex = coverSheetIndex;
                        }
                    }
                }

                // This setter replaces the name just read from the registry with the sheet at the
                // index, or with an empty string when the box is off, so a saved name that matches
                // no sheet does not survive.
                IsCoverSheetChecked = (isCoverSheetChecked == "1");

                // Return validation settings back to necessary bool settings
                SenderFromNameProperty.IsRequired = SenderFromNameLocal;
                SenderFaxNumberProperty.IsRequired = SenderFaxNumberLocal;
                SenderVoiceNumberProperty.IsRequired = SenderVoiceNumberLocal;
                SenderCompanyFaxNumberProperty.IsRequired = SenderCompanyFaxNumberLocal;
                SenderCoverSheetSelectedProperty.IsRequired = SenderCoverSheetSelectedLocal;
            }

        }

        /// <summary>
        /// Save the values to the registry for default sender information.
        /// </summary>
        public void SaveDefaultSettings()
        {
            // Values come from the mail item properties. The checkbox is saved as "1" or "0", the
            // form LoadDefaultSettings compares against, and the DefaultSettings key is not
            // written here.
            OutlookRegistryInfo.WriteRegistryKey("SenderFromName", this.SenderFromName);
            OutlookRegistryInfo.WriteRegistryKey("SenderFaxNumber", this.SenderFaxNumber);
            OutlookRegistryInfo.WriteRegistryKey("SenderVoiceNumber", this.SenderVoiceNumber);
            OutlookRegistryInfo.WriteRegistryKey("SenderCompanyFaxNumber", this.SenderCompanyFaxNumber);
            OutlookRegistryInfo.WriteRegistryKey("SenderCoverSheetSelected", this.SenderCoverSheetSelected);
            OutlookRegistryInfo.WriteRegistryKey("IsCoverSheetChecked", this.IsCoverSheetChecked ? "1" : "0");
        }

        /// <summary>
        /// Sets the required fields based on the server's required field settings. (From Name, Fax, Voice, Company Fax)
        /// </summary>
        public void SetRequiredFields()
        {
            // Set the required fields
            RequiredFieldInfo rf = this.rfServer.RequiredFields[Server.RequiredFieldNames.SenderFromName] as RequiredFieldInfo;
            // A missing entry, or one that is not a RequiredFieldInfo, leaves the flag as it is.
            if (rf != null)
            {
                // Method for from.
                if ((rf.RequiredFor(Server.RequiredFieldFlags.Fax)))
                {
                    // Flags are only ever set to true in this method, never cleared, so calling it
                    // again cannot lift a requirement. The cover sheet properties get no flag from
                    // the server here.
                    SenderFromNameProperty.IsRequired = true;
                }
            }

            rf = this.rfServer.RequiredFields[Server.RequiredFieldNames.SenderPersonalFaxNum] as RequiredFieldInfo;
            if (rf != null)
            {
                if (rf.RequiredFor(Server.RequiredFieldFlags.Fax)) // method for fax
                {
                    SenderFaxNumberProperty.IsRequired = true;
                }
            }

            rf = this.rfServer.RequiredFields[Server.RequiredFieldNames.SenderPersonalVoiceNum] as RequiredFieldInfo;
            if (rf != null)
            {
                if (rf.RequiredFor(Server.RequiredFieldFlags.Fax)) // method for fax
                {
                    SenderVoiceNumberProperty.IsRequired = true;
                }
            }

            rf = this.rfServer.RequiredFields[Server.RequiredFieldNames.SenderGeneralFaxNum] as RequiredFieldInfo;
            if (rf != null)
            {
                if (rf.RequiredFor(Server.RequiredFieldFlags.Fax)) // method for fax
                {
                    SenderCompanyFaxNumberProperty.IsRequired = true;
                }
            }
        }

        /// <summary>
        /// Clears the registry settings for all sender properties
        /// </summary>
        public void ClearDefaultSettings()
        {
            // The DefaultSettings key is not touched, so clearing does not change whether
            // LoadDefaultSettings runs.
            OutlookRegistryInfo.WriteRegistryKey("SenderFromName", null);
            OutlookRegistryInfo.WriteRegistryKey("SenderFaxNumber", null);
            OutlookRegistryInfo.WriteRegistryKey("SenderVoiceNumber", null);
            OutlookRegistryInfo.WriteRegistryKey("SenderCompanyFaxNumber", null);
            OutlookRegistryInfo.WriteRegistryKey("SenderCoverSheetSelected", null);
            OutlookRegistryInfo.WriteRegistryKey("IsCoverSheetChecked", null);
        }

        #region Formatted properties ...
        /// <summary>
        /// Each of these four reads and writes its mail item user property through its
        /// StandardTextProperty, whose getter calls ToString on the stored value.
        /// </summary>
        public string SenderFromName
        {
            get { return this.SenderFromNameProperty.Value; }
            set { this.SenderFromNameProperty.Value = value; }
        }

        public string SenderFaxNumber
        {
            get { return this.SenderFaxNumberProperty.Value; }

            set { this.SenderFaxNumberProperty.Value = value; }
        }

        public string SenderVoiceNumber
        {
            get { return this.SenderVoiceNumberProperty.Value; }

            set { this.SenderVoiceNumberProperty.Value = value; }
        }

        public string SenderCompanyFaxNumber
        {
            get { return this.SenderCompanyFaxNumberProperty.Value; }
            set { this.SenderCompanyFaxNumberProperty.Value = value; }
        }

        /// <summary>
        /// Weight of font to be used when making required typeface indicator
        /// </summary>
        public FontWeight SenderFromNameRequiredWeight
        {
            // Bold marks a required field. The constructor registers this property as depending on
            // the flag, only on the path where the user was loaded.
            get { return SenderFromNameProperty.IsRequired ? FontWeights.Bold : FontWeights.Normal; }
        }

        /// <summary>
        /// Weight of font to be used when making required typeface indicator
        /// </summary>
        public FontWeight SenderFaxNumberRequiredWeight
        {
            get { return SenderFaxNumberProperty.IsRequired ? FontWeights.Bold : FontWeights.Normal; }
        }

        /// <summary>
        /// Weight of font to be used when making required typeface indicator
        /// </summary>
        public FontWeight SenderVoiceNumberRequiredWeight
        {
            get { return SenderVoiceNumberProperty.IsRequired ? FontWeights.Bold : FontWeights.Normal; }
        }

        /// <summary>
        /// Weight of font to be used when making required typeface indicator
        /// </summary>
        public FontWeight SenderCompanyFaxNumberRequiredWeight
        {
            get { return SenderCompanyFaxNumberProperty.IsRequired ? FontWeights.Bold : FontWeights.Normal; }
        }

        /// <summary>
        /// Holds the chosen sheet's RemoteShortNameExtension, or an empty string when no cover
        /// sheet is used. The IsCoverSheetChecked and CoverSheetSelectedIndex setters overwrite it.
        /// </summary>
        public string SenderCoverSheetSelected
        {
            get { return this.SenderCoverSheetSelectedProperty.Value; }
            set { this.SenderCoverSheetSelectedProperty.Value = value; }
        }

        /// <summary>
        /// Stored on the mail item as the text "1" or "0". Within this class only the
        /// IsCoverSheetChecked setter sets it.
        /// </summary>
        public string SenderCoverSheetChecked
        {
            get
            {
                return SenderCoverSheetCheckedProperty.Value;
            }
            set
            {
                SenderCoverSheetCheckedProperty.Value = value;
            }
        }

        public int CoverSheetSelectedIndex
        {
            get { return this.coverSheetSelectedIndex; }
            set
            {
                // The value indexes both coverSheets and CoverSheetOptions. When the box is off
                // the stored name is cleared but the index is kept, so checking the box later
                // writes the sheet at this index; no change notification is raised here.
                this.coverSheetSelectedIndex = value;
                this.SenderCoverSheetSelectedProperty.Value = (isCoverSheetChecked) ? this.coverSheets[this.coverSheetSelectedIndex].RemoteShortNameExtension : "";
            }
        }
        
        public bool IsCoverSheetChecked
        {
            get {
                return this.isCoverSheetChecked;
            }
            set
            {
                // The field is set first because the line that writes the sheet name reads it.
                this.isCoverSheetChecked = value;
                this.SenderCoverSheetChecked = value ? "1" : "0";

                this.SenderCoverSheetSelectedProperty.Value = (isCoverSheetChecked) ? this.coverSheets[this.coverSheetSelectedIndex].RemoteShortNameExtension : "";
                // Only IsCoverSheetChecked is announced here; MayChangeFcs is tied to it through a
                // dependency the constructor registers.
                DoPropertyChanged("IsCoverSheetChecked");
            }
        }

        public bool MayChangeFcs
        {
            get
            {
                // If the user's permission to change FCS's
                // is "no", then bail.
                if (!this.mayChangeFcs)
                    return false;

                // True only when the user may change the cover sheet and the box is checked; with
                // mayChangeFcs true and the box off the result is false.
                return this.isCoverSheetChecked;
            }
        }

        public string CoverSheetSelectorToolTip
        {
            get { return new LocalizedString(GetType(), "CoverSheetSelectorToolTip", "Select a cover sheet to include."); }
        }

        /// <summary>
        /// Returns the negation of the stored flag: true when the group does not force a cover,
        /// which includes users with no group and items not in the RF_NEW state.
        /// </summary>
        public bool GroupMustHaveCover { get { return !this.groupMustHaveCover; } }

        /// <summary>
        /// Each returns the negation of its stored edit right, so a user with no group, or any item
        /// not in the RF_NEW state, gets true from all three.
        /// </summary>
        public bool GroupCanEditFromName { get { return !this.canEditFromName; } }
        public bool GroupCanEditPrivateFaxNum { get { return !this.canEditPrivateFaxNum; } }
        public bool GroupCanEditGeneralFaxNum { get { return !this.canEditGeneralFaxNum; } }


        /// <summary>
        /// Positions in this list line up with coverSheets as the constructor fills it;
        /// CoverSheetSelectedIndex relies on that match.
        /// </summary>
        public ObservableCollection<string> CoverSheetOptions
        {
            get { return this.coverSheetFileNames; }
            set { this.coverSheetFileNames = value; }
        }

        public string ValidityBackground
        {
            // Returns a colour name; the constructor registers this property as depending on
            // IsValid, which comes from ModelBase.
            get { return IsValid ? "Black" : "Red"; }
        }
        #endregion
    }
}
