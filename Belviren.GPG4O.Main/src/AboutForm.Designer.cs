sealed partial class AboutForm
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
        this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.linkLabelActualInformationAboutProduct = new System.Windows.Forms.LinkLabel();
        this.labelAbout = new System.Windows.Forms.Label();
        this.Cmd_AboutOK = new System.Windows.Forms.Button();
        this.labelCopyright = new System.Windows.Forms.Label();
        this.labelCopyright2 = new System.Windows.Forms.Label();
        this.TableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // TableLayoutPanel1
        // 
        resources.ApplyResources(this.TableLayoutPanel1, "TableLayoutPanel1");
        this.TableLayoutPanel1.Controls.Add(this.linkLabelActualInformationAboutProduct, 0, 3);
        this.TableLayoutPanel1.Controls.Add(this.labelAbout, 0, 2);
        this.TableLayoutPanel1.Controls.Add(this.Cmd_AboutOK, 0, 8);
        this.TableLayoutPanel1.Controls.Add(this.labelCopyright, 0, 0);
        this.TableLayoutPanel1.Controls.Add(this.labelCopyright2, 0, 1);
        this.TableLayoutPanel1.Name = "TableLayoutPanel1";
        // 
        // linkLabelActualInformationAboutProduct
        // 
        resources.ApplyResources(this.linkLabelActualInformationAboutProduct, "linkLabelActualInformationAboutProduct");
        this.linkLabelActualInformationAboutProduct.Name = "linkLabelActualInformationAboutProduct";
        this.linkLabelActualInformationAboutProduct.TabStop = true;
        this.linkLabelActualInformationAboutProduct.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelActualInformationAboutProductLinkClicked);
        // 
        // labelAbout
        // 
        resources.ApplyResources(this.labelAbout, "labelAbout");
        this.labelAbout.Name = "labelAbout";
        // 
        // Cmd_AboutOK
        // 
        resources.ApplyResources(this.Cmd_AboutOK, "Cmd_AboutOK");
        this.Cmd_AboutOK.Name = "Cmd_AboutOK";
        this.Cmd_AboutOK.UseVisualStyleBackColor = true;
        this.Cmd_AboutOK.Click += new System.EventHandler(this.Button_Ok_Click);
        // 
        // labelCopyright
        // 
        resources.ApplyResources(this.labelCopyright, "labelCopyright");
        this.labelCopyright.Name = "labelCopyright";
        this.labelCopyright.UseMnemonic = false;
        // 
        // labelCopyright2
        // 
        resources.ApplyResources(this.labelCopyright2, "labelCopyright2");
        this.labelCopyright2.Name = "labelCopyright2";
        this.labelCopyright2.UseMnemonic = false;
        // 
        // AboutForm
        // 
        this.AcceptButton = this.Cmd_AboutOK;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;            
        this.Controls.Add(this.TableLayoutPanel1);            
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AboutForm";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.TableLayoutPanel1.ResumeLayout(false);
        this.TableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
    private System.Windows.Forms.LinkLabel linkLabelActualInformationAboutProduct;
    private System.Windows.Forms.Label labelAbout;
    private System.Windows.Forms.Button Cmd_AboutOK;
    private System.Windows.Forms.Label labelCopyright;
    private System.Windows.Forms.Label labelCopyright2;
}
