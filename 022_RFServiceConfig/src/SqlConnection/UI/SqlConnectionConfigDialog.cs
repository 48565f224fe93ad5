/*
 * Wraps one SqlConnectionConfig control in an OK/Cancel dialog; callers read the control's
 * settings group, and pressing OK applies that group before the base OK handling runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.UI;

namespace RFServiceConfig.SqlConnection.UI
{
   public class SqlConnectionConfigDialog : DialogOkCancel
   {
      // Required designer variable.
      private IContainer components;
      private SqlConnectionConfig sqlConnectionConfig1;

      public SqlConnectionConfigDialog()
      {
         // Required for Windows Form Designer support
         InitializeComponent();
      }

      /// <summary>
      /// Returns the same group that OnOK applies, so callers read the applied values once OK
      /// succeeds.
      /// </summary>
      public SqlConnectionConfigGroup ConnectionConfigGroup
      {
         get { return sqlConnectionConfig1.ConnectionConfigGroup; }
      }

      /// <summary>
      /// If Apply throws, base.OnOK is never reached.
      /// </summary>
      protected override bool OnOK()
      {
         sqlConnectionConfig1.ConnectionConfigGroup.Apply();
         return base.OnOK();
      }

      // Clean up any resources being used.
      protected override void Dispose(bool disposing)
      {
         // InitializeComponent never assigns components, so the null check guards this disposal.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.sqlConnectionConfig1 = new RFServiceConfig.SqlConnection.UI.SqlConnectionConfig();
         this.SuspendLayout();
         // 
         // sqlConnectionConfig1
         // 
         this.sqlConnectionConfig1.AutoSize = true;
         this.sqlConnectionConfig1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.sqlConnectionConfig1.Location = new System.Drawing.Point(13, 13);
         this.sqlConnectionConfig1.MinimumSize = new System.Drawing.Size(440, 0);
         this.sqlConnectionConfig1.Name = "sqlConnectionConfig1";
         this.sqlConnectionConfig1.Size = new System.Drawing.Size(440, 32);
         this.sqlConnectionConfig1.TabIndex = 5;
         // 
         // SqlConnectionConfigDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.ClientSize = new System.Drawing.Size(464, 339);
         this.Controls.Add(this.sqlConnectionConfig1);
         this.Name = "SqlConnectionConfigDialog";
         this.Text = "WelleTec Service Database Connection String Editor";
         this.Controls.SetChildIndex(this.sqlConnectionConfig1, 0);
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion
   }
}
