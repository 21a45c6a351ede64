/*
 * Accepts a call only when fewer than three calls, accepted or not, came in the preceding second.
 */
namespace Belviren.Tools
{
    public class MessageFilterTimed
    {
        ulong[] tickCounts = new ulong[3];

        public MessageFilterTimed()
        {
        }
        /// <summary>
        /// Overwrites the oldest of the three stored tick times with now; true when that oldest was
        /// 1000 ms or more ago.
        /// </summary>
        public bool CanHandle()
        {
            ulong min = tickCounts[0];
            int minIndex = 0;
            for ( int i = 1; i < 3; i++ )
            {
                if(tickCounts[i] < min )
                {
                    min = tickCounts[i];
                    minIndex = i;
                }
            }
            tickCounts[minIndex] = GupWinAPI.GetTickCount64();
            return ( ( tickCounts[minIndex] - min ) >= 1000L );

        }
    }
}
