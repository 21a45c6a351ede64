/*
 * Configuration page where the user picks their own key pair from the secret keys. A key is listed
 * only if its matching public key exists, is not at RevokedTrust, is not disabled and has not yet
 * expired. The list box is bound through keyBindingSource to PrivateKeys, which LoadPrivateKeys
 * rebuilds and rebinds. Picking an item stores its id and display text and marks the page valid,
 * while an empty selection marks it invalid. The create and import buttons only raise the
 * createKeyPair and importKeyPair handlers, so the hosting dialog does the actual work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.KeyManagement;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.ConfigDialog;

public class ConfigPage_KeySelect : ConfigPage
{
    /// <summary>
    /// Passed to SecretKeys as the usage filter in LoadPrivateKeys.
    /// </summary>
    private const GnuPGKeyCacheObject.EKeyUsage SecretKeyUsage = (GnuPGKeyCacheObject.EKeyUsage)126;

    /// <summary>
    /// LoadPrivateKeys leaves out keys whose public key has this trust level.
    /// </summary>
    private const KeyTrustLevel RevokedTrust = (KeyTrustLevel)114;

    private EventHandler createKeyPair;

    private EventHandler importKeyPair;

    private ObservableCollection<PrimaryKey> privateKeys;

    /// <summary>
    /// Starts as an empty string, not null, which decides the path RestoreSelection takes.
    /// </summary>
    private string selectedKeyId = string.Empty;

    private string selectedKeyDisplay = string.Empty;

    private IContainer components;

    private Label descriptionLabel;

    private Button createKeyButton;

    private BindingSource keyBindingSource;

    private ListBox keyListBox;

    private TableLayoutPanel layoutPanel;

    private Button importKeyButton;

    internal ConfigPage_KeySelect()
    {
        InitializeComponent();
        keyListBox.DataSource = keyBindingSource;
        keyListBox.DisplayMember = StringTable.Get(951927750);
        keyListBox.ValueMember = StringTable.Get(951927772);
        LoadPrivateKeys();
        // The button is disabled by policy here, and its click handler checks the same policy
        // again before raising createKeyPair.
        createKeyButton.Enabled = !(bool)(ConfigProperty<bool, int>)FeaturePolicies.DenyCreateKeyPair;
        importKeyButton.Enabled = KeyMgmtLogic.IsImportAllowedPublicOrPrivate;
        // In the resource text, the StringTable value is replaced with the product name. The Load
        // handler repeats the same Description and Title assignment.
        Description = AppResources.KeySelectPageDescription().Replace(StringTable.Get(951942139), AppResources.ProductName());
        Title = AppResources.KeySelectPageTitle().Replace(StringTable.Get(951942139), AppResources.ProductName());
    }

    internal void AddCreateKeyPair(EventHandler handler)
    {
        // Uses the same compare-exchange retry loop as the validity handlers in ConfigPage, so
        // concurrent subscribers are not lost.
        EventHandler current = createKeyPair;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref createKeyPair, combined, previous);
        }
        while (current != previous);
    }

    internal void RemoveCreateKeyPair(EventHandler handler)
    {
        EventHandler current = createKeyPair;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref createKeyPair, remaining, previous);
        }
        while (current != previous);
    }

    internal void AddImportKeyPair(EventHandler handler)
    {
        EventHandler current = importKeyPair;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref importKeyPair, combined, previous);
        }
        while (current != previous);
    }

    internal void RemoveImportKeyPair(EventHandler handler)
    {
        EventHandler current = importKeyPair;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref importKeyPair, remaining, previous);
        }
        while (current != previous);
    }

    [Bindable(true)]
    public ObservableCollection<PrimaryKey> PrivateKeys
    {
        get
        {
            return privateKeys;
        }
        set
        {
            privateKeys = value;
        }
    }

    internal string GetSelectedKeyId()
    {
        return selectedKeyId;
    }

    internal void SetSelectedKeyId(string value)
    {
        // Only a real change runs RestoreSelection, which selects the matching item again and
        // focuses the list.
        if (selectedKeyId != value)
        {
            selectedKeyId = value;
            RestoreSelection();
        }
    }

    internal string GetSelectedKeyDisplay()
    {
        return selectedKeyDisplay;
    }

    internal void SetSelectedKeyDisplay(string value)
    {
        if (selectedKeyDisplay != value)
        {
            selectedKeyDisplay = value;
        }
    }

    internal void SelectKeyById(string value)
    {
        try
        {
            // Any exception from the list box is logged and swallowed, so the caller carries on.
            keyListBox.SelectedValue = value;
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }
    }

    internal void LoadPrivateKeys()
    {
        // The result is sorted with Key.Compare. The foreach below casts each Key to PrimaryKey,
        // so an item of another type would throw InvalidCastException.
        List<Key> list = new List<Key>(GnuPGKeyList.Instance().SecretKeys(string.Empty, SecretKeyUsage, false).ToArray());
        list.Sort(Key.Compare);
        PrivateKeys = new ObservableCollection<PrimaryKey>();
        foreach (PrimaryKey item in list)
        {
            PrimaryPublicKey publicKey = GnuPGKeyList.Instance().MatchingPublicKey(item, (List<PrimaryKey>)null);
            // A secret key is kept only when its public key exists, is not at RevokedTrust, is not
            // disabled and expires after now. For example, a key that expired yesterday is left
            // out.
            if ((Key)publicKey != null && publicKey.Trust != RevokedTrust && !publicKey.Disabled && ((Key)publicKey).ExpireDate > DateTime.Now)
            {
                PrivateKeys.Add(item);
            }
        }
        // Pointing the binding source at the new collection refreshes the list box items.
        keyBindingSource.DataSource = PrivateKeys;
    }

    private void KeyListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // No selection makes the page invalid, for example after the VisibleChanged handler clears
        // the index because several keys are listed.
        if (keyListBox.SelectedItems.Count < 1)
        {
            SetValid(false);
            return;
        }
        // A new id runs RestoreSelection, which selects the same item again and focuses the list.
        SetSelectedKeyId(keyListBox.SelectedValue as string);
        // Keeps the text up to and including the first '>', so "Name <id> extra" gives "Name
        // <id>". With no '>', IndexOf returns -1, the length is 0 and the result is empty.
        SetSelectedKeyDisplay(keyListBox.Text.Substring(0, keyListBox.Text.IndexOf('>') + 1));
        SetValid(true);
    }

    private void RestoreSelection()
    {
        if (keyListBox.Items.Count > 0)
        {
            // Only null selects the first item. The initial empty string goes through
            // SelectKeyById instead.
            if (selectedKeyId == null)
            {
                keyListBox.SelectedIndex = 0;
            }
            else
            {
                SelectKeyById(selectedKeyId);
            }
        }
        keyListBox.Focus();
    }

    private void ConfigPage_KeySelect_Load(object sender, EventArgs e)
    {
        Description = AppResources.KeySelectPageDescription().Replace(StringTable.Get(951942139), AppResources.ProductName());
        Title = AppResources.KeySelectPageTitle().Replace(StringTable.Get(951942139), AppResources.ProductName());
    }

    private void ImportKeyButton_Click(object sender, EventArgs e)
    {
        if (importKeyPair != null)
        {
            importKeyPair(sender, e);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Besides layout, this wires the create button to raise createKeyPair only while policy allows
    /// it. Each time the page is shown, a single key is selected automatically; with zero or
    /// several keys the selection is cleared, which leaves the page invalid until the user picks
    /// one.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigPage_KeySelect));
        descriptionLabel = new Label();
        createKeyButton = new Button();
        keyBindingSource = new BindingSource(components);
        keyListBox = new ListBox();
        layoutPanel = new TableLayoutPanel();
        importKeyButton = new Button();
        ((ISupportInitialize)keyBindingSource).BeginInit();
        layoutPanel.SuspendLayout();
        SuspendLayout();
        resources.ApplyResources(descriptionLabel, StringTable.Get(951927788));
        layoutPanel.SetColumnSpan(descriptionLabel, 2);
        descriptionLabel.Name = StringTable.Get(951927788);
        resources.ApplyResources(createKeyButton, StringTable.Get(951927805));
        createKeyButton.MinimumSize = new Size(0, 28);
        createKeyButton.Name = StringTable.Get(951927805);
        createKeyButton.UseVisualStyleBackColor = true;
        createKeyButton.Click += delegate(object a, EventArgs e)
        {
            if ((bool)(ConfigProperty<bool, int>)FeaturePolicies.DenyCreateKeyPair)
            {
                return;
            }
            if (createKeyPair != null)
            {
                createKeyPair(a, e);
            }
        };
        keyBindingSource.DataMember = StringTable.Get(951927700);
        keyBindingSource.DataSource = typeof(ConfigPage_KeySelect);
        resources.ApplyResources(keyListBox, StringTable.Get(951927714));
        layoutPanel.SetColumnSpan(keyListBox, 2);
        keyListBox.DataBindings.Add(new Binding(StringTable.Get(951927729), keyBindingSource, StringTable.Get(951927750), true));
        keyListBox.Name = StringTable.Get(951927714);
        keyListBox.SelectedIndexChanged += KeyListBox_SelectedIndexChanged;
        resources.ApplyResources(layoutPanel, StringTable.Get(951927623));
        layoutPanel.Controls.Add(descriptionLabel, 0, 0);
        layoutPanel.Controls.Add(keyListBox, 0, 1);
        layoutPanel.Controls.Add(createKeyButton, 1, 2);
        layoutPanel.Controls.Add(importKeyButton, 0, 2);
        layoutPanel.Name = StringTable.Get(951927623);
        resources.ApplyResources(importKeyButton, StringTable.Get(951941527));
        importKeyButton.Name = StringTable.Get(951941527);
        importKeyButton.UseVisualStyleBackColor = true;
        importKeyButton.Click += new EventHandler(ImportKeyButton_Click);
        resources.ApplyResources(this, StringTable.Get(951942252));
        AutoScaleMode = AutoScaleMode.Inherit;
        Controls.Add(layoutPanel);
        Description = StringTable.Get(951927625);
        Name = StringTable.Get(951927582);
        Title = StringTable.Get(951927603);
        Load += ConfigPage_KeySelect_Load;
        VisibleChanged += delegate(object a, EventArgs e)
        {
            if (Visible)
            {
                if (keyListBox.Items.Count == 1)
                {
                    keyListBox.SelectedIndex = 0;
                }
                else
                {
                    keyListBox.SelectedIndex = -1;
                }
            }
        };
        ((ISupportInitialize)keyBindingSource).EndInit();
        layoutPanel.ResumeLayout(false);
        layoutPanel.PerformLayout();
        ResumeLayout(false);
    }
}
