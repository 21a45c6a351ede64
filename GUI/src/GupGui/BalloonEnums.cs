/*
 * Placement and icon choices of a MessageBalloon.
 */
namespace GupGui
{
    /// <summary>Where the balloon stands relative to the point it points at.</summary>
    public enum BalloonAlignment
    {
        BottomCenter,
        BottomLeft,
        BottomRight
    }

    /// <summary>Control: the balloon points at its control; Window: at the control's window.</summary>
    public enum BalloonPosition
    {
        Control,
        Window
    }

    /// <summary>Icon shown beside the balloon's title.</summary>
    public enum TooltipIcon
    {
        None,
        Info
    }
}
