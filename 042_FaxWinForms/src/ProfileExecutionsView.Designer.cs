namespace Fax.WinForms {
    partial class ProfileExecutionsView {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The tooltip used to show execution details.
        /// </summary>
        private System.Windows.Forms.ToolTip tipper;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose( bool disposing ) {
            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tipper = new System.Windows.Forms.ToolTip( this.components );
            this.SuspendLayout();
            // 
            // tipper
            // 
            this.tipper.AutoPopDelay = 5000;
            this.tipper.InitialDelay = 50000;
            this.tipper.ReshowDelay = 50000;
            this.tipper.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tipper.UseAnimation = false;
            this.tipper.UseFading = false;
            // 
            // ProfileExecutionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.Name = "ProfileExecutionsView";
            this.Padding = new System.Windows.Forms.Padding( 1 );
            this.Size = new System.Drawing.Size( 371, 24 );
            this.ResumeLayout( false );
        }
    }
}
