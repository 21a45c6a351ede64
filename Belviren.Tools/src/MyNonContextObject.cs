using System;

namespace Belviren.Tools
{
    /// <summary>
    /// used to test if exceptions are thrown outside the valid application context will the test suceed
    /// </summary>
    public class MyNonContextObject
    {
        public string DoSomething(string s, int i)
        {
            return s + i;
        }

        /// <summary>
        /// in order for this test to be successfull has this method/property been called outside the valid context
        /// </summary>
        public void ThrowException()
        {
            throw new ApplicationException("Exception outside valid context thrown");
        }
    }
}
