/*
 * Outcome of one migration step as the migration window shows it; a step's success flag converts
 * to Failed (0) or Succeeded (1).
 */
namespace Belviren.GPG4O.Main.Logic
{
    public enum StepState
    {
        Failed = 0,
        Succeeded = 1,
        NotStarted = 2
    }
}
