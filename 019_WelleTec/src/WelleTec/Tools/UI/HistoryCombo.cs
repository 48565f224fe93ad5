/*
 * A combo box that remembers its entries. Text left in the box when focus moves away is added to
 * the list, and Delete on an entry highlighted in the open drop-down removes it. Save and Load
 * keep the items and the current text in the registry through RegistryUtil. The storage key comes
 * from FullName, so Save and Load only meet the same data while the control keeps its name and its
 * chain of parents.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.UI
{
    public class HistoryCombo : ComboBox
    {
        #region Constructor
        // Public constructor
        public HistoryCombo() : base()
        {
            InitializeComponent();
        }

        // Overriden Dispose method for disposing the custom components
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
        // Required designer variable.
        private System.ComponentModel.IContainer components;

        // InitializeComponent - Required method for Designer support
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Properties
        public string FullName
        {
            get
            {
                // Walks up the Parent chain and puts each parent's name in front, so a combo
                // "cboFind" inside "panel1" on "MainForm" gives "MainForm.panel1.cboFind".
                string strName = Name;
                for (Control ctrl = Parent; ctrl != null; ctrl = ctrl.Parent)
                    strName = ctrl.Name + "." + strName;
                return strName;
            }
        }
        #endregion

        #region Public Methods
        public void Save()
        {
            Save(RegistryUtil.UserApplicationDataRegistry);
        }

        public void Save(string strBaseKey)
        {
            string strMyKey = FullName;
            // The count is written first. Each item then gets its own indexed subkey, with the
            // short name of its runtime type under "Type" and the object itself under "Value".
            RegistryUtil.SetCollectionCount(strBaseKey, strMyKey, Items.Count, true);
            int i = 0;
            foreach (object obj in Items)
            {
                string strItemKey = RegistryUtil.GetCollectionPath(strBaseKey, strMyKey, i++);
                RegistryUtil.SetValue(strItemKey, "Type", obj.GetType().Name);
                RegistryUtil.SetValue(strItemKey, "Value", obj);
            }
            // The current text goes on the collection's own key, next to the count, not under any
            // item.
            RegistryUtil.SetValue(RegistryUtil.GetCollectionPath(strBaseKey, strMyKey), "Text", Text);
        }

        public void Load()
        {
            Load(RegistryUtil.UserApplicationDataRegistry);
        }

        public void Load(string strBaseKey)
        {
            // Clears first, so entries added before Load are lost even when the stored count is
            // zero.
            Items.Clear();
            string strMyKey = FullName;
            int iCnt = RegistryUtil.GetCollectionCount(strBaseKey, strMyKey, 0);
            for (int i = 0; i < iCnt; i++)
            {
                string strItemKey = RegistryUtil.GetCollectionPath(strBaseKey, strMyKey, i);
                // A missing type entry defaults to the name of string. Values that come back null
                // are skipped, so the list can end up shorter than the stored count.
                string strType = RegistryUtil.GetValue(strItemKey, "Type", typeof(string).Name);
                object oVal = RegistryUtil.GetValue(strItemKey, "Value", null, System.Type.GetType(strType));
                if (oVal != null)
                    Items.Add(oVal);
            }
            Text = RegistryUtil.GetValue(RegistryUtil.GetCollectionPath(strBaseKey, strMyKey), "Text", "");
        }
        #endregion

        #region Events
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            // Only non-empty text that isn't already in the list is added, so leaving twice with
            // the same text doesn't make a duplicate.
            if (Text.Length > 0 && !Items.Contains(Text))
                Items.Add(Text);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool bHandled = false;

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Delete removes an entry only while the list is dropped down and something is
                    // selected. Otherwise the key goes on to the base class, so normal text
                    // deletion still works.
                    if (SelectedItem != null && DroppedDown)
                    {
                        Items.Remove(SelectedItem);
                        bHandled = true;
                    }
                    break;
            }

            if (!bHandled)
                base.OnKeyDown(e);
        }
        #endregion
    }
}
