/*
 * Installation states, each with an explicit value, from Initializing as 0 to Failed as 6.
 */
namespace Wix.Win8SetupBootstrapper.Enums
{
  public enum BurnInstallationState
  {
    Initializing = 0,
    Present = 1,
    NotPresent = 2,
    Newer = 3,
    Applying = 4,
    Applied = 5,
    Failed = 6
  }
}
