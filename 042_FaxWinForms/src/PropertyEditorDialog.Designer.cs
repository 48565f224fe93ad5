namespace Fax.WinForms
{
    partial class PropertyEditorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PropertyViewer editor;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private DialogBarOkCancel dialogBarOkCancel1;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.editor = new PropertyViewer();
            this.dialogBarOkCancel1 = new DialogBarOkCancel();
            this.SuspendLayout();
            // 
            // editor
            // 
            this.editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editor.ItemOfInterest = null;
            this.editor.Location = new System.Drawing.Point(0, 0);
            this.editor.Name = "editor";
            this.editor.Size = new System.Drawing.Size(258, 235);
            this.editor.TabIndex = 0;
            // 
            // dialogBarOkCancel1
            // 
            this.dialogBarOkCancel1.AutoSize = true;
            this.dialogBarOkCancel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.dialogBarOkCancel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dialogBarOkCancel1.Location = new System.Drawing.Point(0, 0);
            this.dialogBarOkCancel1.Name = "dialogBarOkCancel1";
            this.dialogBarOkCancel1.Size = new System.Drawing.Size(258, 29);
            this.dialogBarOkCancel1.TabIndex = 1;
            // 
            // PropertyEditorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(258, 264);
            this.Content = this.editor;
            this.ControlBar = this.dialogBarOkCancel1;
            this.Controls.Add(this.editor);
            this.Name = "PropertyEditorDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Properties";
            this.Title = "Properties";
            this.Controls.SetChildIndex(this.editor, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
