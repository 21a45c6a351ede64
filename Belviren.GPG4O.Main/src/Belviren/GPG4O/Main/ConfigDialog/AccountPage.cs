/*
 * The wizard's mail account page: lists the host's mail accounts by address and lets the user pick
 * the one to set up. GetAccounts/SetAccounts get and set the accounts (address -> settings),
 * GetSelectedAddress/SetSelectedAddress the chosen address, and RefreshAccountList refills the list
 * after the accounts changed. The page is valid once an account is chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.OLCryptoEngine;

namespace Belviren.GPG4O.Main.ConfigDialog;

internal sealed class AccountPage : ConfigPage
{
    private Dictionary<string, AccountSettings> accounts = new Dictionary<string, AccountSettings>();

    private readonly ListBox accountListBox = new ListBox();

    internal AccountPage()
    {
        Title = AppResources.AccountPageTitle();
        Description = AppResources.AccountPageDescription();
        accountListBox.Dock = DockStyle.Fill;
        accountListBox.SelectedIndexChanged += (sender, e) => SetValid(accountListBox.SelectedItem != null);
        Controls.Add(accountListBox);
    }

    internal Dictionary<string, AccountSettings> GetAccounts()
    {
        return accounts;
    }

    internal void SetAccounts(Dictionary<string, AccountSettings> value)
    {
        accounts = value;
        RefreshAccountList();
    }

    internal string GetSelectedAddress()
    {
        return accountListBox.SelectedItem as string;
    }

    internal void SetSelectedAddress(string value)
    {
        accountListBox.SelectedItem = value;
    }

    internal void RefreshAccountList()
    {
        string selected = GetSelectedAddress();
        accountListBox.Items.Clear();
        foreach (string address in accounts.Keys)
        {
            accountListBox.Items.Add(address);
        }
        if (selected != null && accountListBox.Items.Contains(selected))
        {
            accountListBox.SelectedItem = selected;
        }
    }
}
