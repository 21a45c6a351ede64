namespace Belviren.KeyManagement
{
  partial class ConfirmIdentityDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmIdentityDialog));
      this.cancel_Btn = new System.Windows.Forms.Button();
      this.ok_Btn = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // keyDetailsPage
      // 
      resources.ApplyResources(this.keyDetailsPage, "keyDetailsPage");
      this.keyDetailsPage.Name = "keyDetailsPage";
      this.keyDetailsPage.Title = "KeyMgmt_IdentVerify_DialogTitle_Sentence";
      // 
      // cancel_Btn
      // 
      resources.ApplyResources(this.cancel_Btn, "cancel_Btn");
      this.cancel_Btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancel_Btn.Name = "cancel_Btn";
      this.cancel_Btn.UseVisualStyleBackColor = true;
      this.cancel_Btn.Click += new System.EventHandler(this.cancelButtonClicked);
      // 
      // ok_Btn
      // 
      resources.ApplyResources(this.ok_Btn, "ok_Btn");
      this.ok_Btn.Name = "ok_Btn";
      this.ok_Btn.UseVisualStyleBackColor = true;
      this.ok_Btn.Click += new System.EventHandler(this.okButtonClicked);
      // 
      // ConfirmIdentityDialog
      // 
      this.AcceptButton = this.ok_Btn;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancel_Btn;
      this.Controls.Add(this.ok_Btn);
      this.Controls.Add(this.cancel_Btn);
      this.Controls.Add(this.keyDetailsPage);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConfirmIdentityDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }

    #endregion

    private KeySigningPage keyDetailsPage;
    private System.Windows.Forms.Button cancel_Btn;
    private System.Windows.Forms.Button ok_Btn;
  }
}
