namespace CommonInstall.Pages
{
    partial class InstallTaskTestPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboTaskActions = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboTaskActions
            // 
            this.comboTaskActions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTaskActions.FormattingEnabled = true;
            this.comboTaskActions.Location = new System.Drawing.Point(0, 0);
            this.comboTaskActions.Name = "comboTaskActions";
            this.comboTaskActions.Size = new System.Drawing.Size(121, 21);
            this.comboTaskActions.TabIndex = 16;
            this.comboTaskActions.SelectedIndexChanged += new System.EventHandler(this.comboTaskActions_SelectedIndexChanged);
            // 
            // InstallTaskTestPage
            // 
            this.Controls.Add(this.comboTaskActions);
            this.Controls.SetChildIndex(this.comboTaskActions, 0);
            this.Name = "InstallTaskTestPage";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox comboTaskActions;
    }
}
