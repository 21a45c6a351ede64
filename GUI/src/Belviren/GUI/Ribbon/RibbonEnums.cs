/*
 * Choices of the ribbon bar's elements.
 */
namespace Belviren.GUI.Ribbon
{
    /// <summary>
    /// Properties of this type start at None, default(RibbonElementSizeMode).
    /// </summary>
    public enum RibbonElementSizeMode
    {
        None,
        Medium
    }

    public enum RibbonArrowDirection
    {
        Down,
        Left
    }

    public enum RibbonButtonStyle
    {
        Normal,
        DropDown
    }

    public enum RibbonOrbStyle
    {
        Office_2010
    }

    public enum RibbonTheme
    {
        Blue
    }
}
