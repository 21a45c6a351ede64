/*
 * Event argument for a balloon notification, carrying its title, message, icon, alignment and
 * screen position; icon defaults to Info, alignment to BottomRight.
 */
using System;
using GupGui;

namespace Belviren.OLCryptoEngine.EventArgClasses
{
  using ToolTipIcon = TooltipIcon;

  public class EventArgsBalloon : EventArgs
  {
    private BalloonPosition _balloonPosition;
    private string _title;
    private string _message;
    private ToolTipIcon _toolTipIcon = ToolTipIcon.Info;
    private BalloonAlignment _balloonAlignment = BalloonAlignment.BottomRight;

    /// <summary>
    /// Sets only title and message; other values keep their defaults until assigned.
    /// </summary>
    public EventArgsBalloon(string title, string message)
    {
      Title = title;
      Message = message;
    }

    public ToolTipIcon ToolTipIcon
    {
      get { return _toolTipIcon; }
      set { _toolTipIcon = value; }
    }

    public BalloonAlignment BalloonAlignment
    {
      get { return _balloonAlignment; }
      set { _balloonAlignment = value; }
    }

    public BalloonPosition BalloonPosition
    {
      get { return _balloonPosition; }
      set { _balloonPosition = value; }
    }

    public string Title
    {
      get { return _title; }
      set { _title = value; }
    }

    public string Message
    {
      get { return _message; }
      set { _message = value; }
    }
  }
}
