/*
 * A key details page offers three actions on the keys it holds: export through the shared export
 * dialog, upload to the server shown in the list, and a request event for key server export that
 * is handed to whatever subscribed. The keys come from the constructor or the Keys setter and are
 * read only when a button is clicked. Policy flags disable the buttons once, at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using GupGui;

using Belviren.GPGWrapper;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.KeyManagement;

[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
internal sealed class KeyServerPage : KeyDetailsPage
{
    // Events

    private EventHandler m_eRequested;

    /// <summary>
    /// The list is read at click time, so keys assigned later through Keys are the ones that get
    /// exported or uploaded.
    /// </summary>
    private List<PrimaryPublicKey> m_rKeys;

    // Designer components
    private IContainer components = null;
    private TableLayoutPanel m_tlpMain;
    private Label m_lblHeading;
    private Label m_lblExportKeyServer;
    private Button m_btExportKeyServer;
    private Button m_btExportKey;
    private Label m_lblExportKey;
    private GroupBox m_gbKeyServer;
    private Button m_btUploadKey;
    private ListBox m_cbKeyServers;
    private SaveFileDialog m_sfdExport;
    private FolderBrowserDialog m_fbdExport;



    public KeyServerPage(List<Belviren.GPG.PrimaryPublicKey> keys)
    {
        InitializeComponent();

        this.m_rKeys = keys;
        SetValid(true);
        Title = UiResources.ResourceText17();

        InitializeKeyServers();

        // This runs after InitializeKeyServers. A denied upload therefore disables both the filled
        // list and its button.
        m_btUploadKey.Enabled = m_cbKeyServers.Enabled = !FeaturePolicies.DenyUploadKey;
        m_btExportKey.Enabled = m_btExportKeyServer.Enabled = !FeaturePolicies.DenyExportPubKey;
    }


    public void AddRequested(EventHandler eventHandler)
    {
        m_eRequested += eventHandler;
    }


    public void RemoveRequested(EventHandler eventHandler)
    {
        m_eRequested -= eventHandler;
    }


    /// <summary>
    /// This is bound to the key server export button and raises the event with the page, not the
    /// button, as sender.
    /// </summary>
    private void OnRequested(object sender, EventArgs e)
    {
        if(m_eRequested != null)
            m_eRequested(this, EventArgs.Empty);
    }


    /// <summary>
    /// Handle the Click Event of the Export Button
    /// </summary>
    private void OnClickExportKey(object sender, EventArgs e)
    {
        KeyMgmtLogic.ShowExportKeysDialog(this, ExtendedKey.ConvertKeys(m_rKeys), true, m_tlpMain);
    }


    /// <summary>
    /// Handle the Click Event of the Upload Button
    /// </summary>
    private void OnClickUploadKey(object sender, EventArgs e)
    {
        // The upload uses the list's Text, which InitializeKeyServers set to the preferred server
        // or the first entry.
        KeyMgmtLogic.UploadKeysToKeyserver(this, m_rKeys, m_cbKeyServers.Text);
    }



    private void InitializeKeyServers()
    {
        m_cbKeyServers.Items.Clear();
        List<string> list = new List<string>(KeyServerCollection.Instance.KeyServerUrisForDownloadManually);
        m_cbKeyServers.Items.AddRange(list.ToArray());

        // With no preferred server, the first listed URI is chosen. Otherwise Text takes the
        // preference, including when the list is empty.
        if (string.IsNullOrEmpty(Config.Instance.PreferedKeyServer) && m_cbKeyServers.Items.Count > 0)
            m_cbKeyServers.Text = m_cbKeyServers.Items[0].ToString();
        else
            m_cbKeyServers.Text = Config.Instance.PreferedKeyServer;
    }


    internal override List<PrimaryPublicKey> Keys
    {
        set { m_rKeys = value; }
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }


    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyServerPage));
        m_tlpMain = new TableLayoutPanel();
        m_btExportKey = new Button();
        m_lblExportKey = new Label();
        m_lblHeading = new Label();
        m_lblExportKeyServer = new Label();
        m_btExportKeyServer = new Button();
        m_gbKeyServer = new GroupBox();
        m_btUploadKey = new Button();
        m_cbKeyServers = new ListBox();
        m_sfdExport = new SaveFileDialog();
        m_fbdExport = new FolderBrowserDialog();
        m_tlpMain.SuspendLayout();
        m_gbKeyServer.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_tlpMain
        // 
        resources.ApplyResources(m_tlpMain, StringResolver.GetString(249579566));
        m_tlpMain.Controls.Add(m_btExportKey, 1, 3);
        m_tlpMain.Controls.Add(m_lblExportKey, 0, 3);
        m_tlpMain.Controls.Add(m_lblHeading, 0, 0);
        m_tlpMain.Controls.Add(m_lblExportKeyServer, 0, 2);
        m_tlpMain.Controls.Add(m_btExportKeyServer, 1, 2);
        m_tlpMain.Controls.Add(m_gbKeyServer, 0, 5);
        m_tlpMain.Name = StringResolver.GetString(249579566);
        // 
        // m_btExportKey
        // 
        resources.ApplyResources(m_btExportKey, StringResolver.GetString(249584402));
        m_btExportKey.Name = StringResolver.GetString(249584402);
        m_btExportKey.UseVisualStyleBackColor = true;
        m_btExportKey.Click += new EventHandler(OnClickExportKey);
        // 
        // m_lblExportKey
        // 
        resources.ApplyResources(m_lblExportKey, StringResolver.GetString(249584386));
        m_lblExportKey.Name = StringResolver.GetString(249584386);
        // 
        // m_lblHeading
        // 
        resources.ApplyResources(m_lblHeading, StringResolver.GetString(249584593));
        m_tlpMain.SetColumnSpan(m_lblHeading, 2);
        m_lblHeading.Name = StringResolver.GetString(249584593);
        // 
        // m_lblExportKeyServer
        // 
        resources.ApplyResources(m_lblExportKeyServer, StringResolver.GetString(249584439));
        m_lblExportKeyServer.Name = StringResolver.GetString(249584439);
        // 
        // m_btExportKeyServer
        // 
        resources.ApplyResources(m_btExportKeyServer, StringResolver.GetString(249584472));
        m_btExportKeyServer.Name = StringResolver.GetString(249584472);
        m_btExportKeyServer.UseVisualStyleBackColor = true;
        m_btExportKeyServer.Click += new EventHandler(OnRequested);
        // 
        // m_gbKeyServer
        // 
        resources.ApplyResources(m_gbKeyServer, StringResolver.GetString(249584451));
        m_tlpMain.SetColumnSpan(m_gbKeyServer, 2);
        m_gbKeyServer.Controls.Add(m_btUploadKey);
        m_gbKeyServer.Controls.Add(m_cbKeyServers);
        m_gbKeyServer.Name = StringResolver.GetString(249584451);
        m_gbKeyServer.TabStop = false;
        // 
        // m_btUploadKey
        // 
        resources.ApplyResources(m_btUploadKey, StringResolver.GetString(249584481));
        m_btUploadKey.Name = StringResolver.GetString(249584481);
        m_btUploadKey.UseVisualStyleBackColor = true;
        m_btUploadKey.Click += new EventHandler(OnClickUploadKey);
        // 
        // m_cbKeyServers
        // 
        resources.ApplyResources(m_cbKeyServers, StringResolver.GetString(249584273));
        m_cbKeyServers.FormattingEnabled = true;
        m_cbKeyServers.Name = StringResolver.GetString(249584273);
        // 
        // m_sfdExport
        // 
        m_sfdExport.DefaultExt = StringResolver.GetString(249584818);
        resources.ApplyResources(m_sfdExport, StringResolver.GetString(249584804));
        m_sfdExport.RestoreDirectory = true;
        // 
        // m_fbdExport
        // 
        resources.ApplyResources(m_fbdExport, StringResolver.GetString(249584318));
        // 
        // KeyServerPage
        // 
        resources.ApplyResources(this, StringResolver.GetString(249579286));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(m_tlpMain);
        this.Name = StringResolver.GetString(249584295);
        Title = StringResolver.GetString(249584331);
        m_tlpMain.ResumeLayout(false);
        m_tlpMain.PerformLayout();
        m_gbKeyServer.ResumeLayout(false);
        this.ResumeLayout(false);
    }

}
