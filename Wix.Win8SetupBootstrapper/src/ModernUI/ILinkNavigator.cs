namespace ModernUI
{
  using System;
  using System.Windows;

  /// <summary>
  /// Defines a link navigator that support navigation commands.
  /// </summary>
  public interface ILinkNavigator
  {
    /// <summary>
    /// Gets or sets the commands.
    /// </summary>
    /// <value>
    /// The commands.
    /// </value>
    CommandDictionary Commands { get; set; }

    /// <summary>
    /// Navigates to the specified uri.
    /// </summary>
    /// <param name="uri">The uri.</param>
    /// <param name="source">The source element the navigation originates from.</param>
    /// <param name="parameter">Optional parameter containing additional navigation information.</param>
    void Navigate(Uri uri, FrameworkElement source, string parameter = null);
  }
}
