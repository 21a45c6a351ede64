/*
 * Shows the about dialog. After the designer builds the form, the constructor fills placeholder
 * tokens in the title and labels with application name, years and host. The link opens the product
 * shop in the configured language, and the OK button closes the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Belviren.Tools;
using Environment = Belviren.GPG4O.Main.Environment;

/// <summary>
/// Represents the about dialog.
/// </summary>
internal sealed partial class AboutForm
    : Form
    
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the AboutForm class.
    /// </summary>
    internal AboutForm()
        : base()
    {
        this.InitializeComponent();

        // Replace leaves the text unchanged when a token is absent from the localized resource
        // text.
        Text = Text.Replace("#APPLICATION#", AppResources.ApplicationName());
        labelCopyright.Text = labelCopyright.Text.Replace("#YEAR#", AppResources.ApplicationYears());
        labelCopyright2.Text = Belviren.Tools.Copyright.Info;
        // Both tokens are replaced in a local copy, and the label is assigned once at the end.
        string local = labelAbout.Text.Replace("#DOMAIN#", AppResources.ApplicationHost());
        local = local.Replace("#APPLICATION#", AppResources.ApplicationName());
        labelAbout.Text = local;

        // ReSharper disable once AssignNullToNotNullAttribute
        linkLabelActualInformationAboutProduct.Text = AppResources.ProductInformationLinkText();
        
    }

    #endregion

    #region Private event handler

    /// <summary>
    /// Closes the form.
    /// </summary>
    /// <param name="sender">Sender is not used.</param>
    /// <param name="e">Event arguments are not used.</param>
    void Button_Ok_Click(object sender, EventArgs e)
    {
        // The form also closes on Enter, because Cmd_AboutOK is the AcceptButton.
        Close();
    }

    /// <summary>
    /// Starts the default web browser pointing to the product shop.
    /// </summary>
    /// <param name="sender">Sender is not used.</param>
    /// <param name="e">Event arguments are not used.</param>
    void LinkLabelActualInformationAboutProductLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {            
        // ReSharper disable once AssignNullToNotNullAttribute
        Process.Start(UrlConstants.UrlProductShop((string)Environment.Config.Language));
    }
    #endregion
}
