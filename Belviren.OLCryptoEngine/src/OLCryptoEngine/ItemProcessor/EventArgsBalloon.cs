/*
 * Event data for a balloon notification, holding a title and message plus icon, alignment and
 * position settings that can be changed after construction.
 */
using GupGui;
using System;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public class EventArgsBalloon : EventArgs
    {
        public EventArgsBalloon(string title, string message)
        {
            this.Title = title;
            this.Message = message;
        }
        
        public TooltipIcon ToolTipIcon { get; set; } = TooltipIcon.Info;
        public BalloonAlignment BalloonAlignment { get; set; } = BalloonAlignment.BottomRight;
        /// <summary>
        /// Has no initializer, so it starts at its type's default value.
        /// </summary>
        public BalloonPosition BalloonPosition { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
