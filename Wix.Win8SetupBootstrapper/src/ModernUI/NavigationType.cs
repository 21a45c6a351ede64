namespace ModernUI
{
  /// <summary>
  /// Defines the navigation action determining how to navigate to the new content.
  /// </summary>
  public enum NavigationType
  {
    /// <summary>
    /// Navigates to a new page that displays new content.
    /// </summary>
    New,

    /// <summary>
    /// Navigates back to a previous content that gets restored from cache.
    /// </summary>
    Back,

    /// <summary>
    /// Refreshes the current content.
    /// </summary>
    Refresh
  }
}
