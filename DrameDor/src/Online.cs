/*
 * A class with an empty constructor and static fields that record the calling process and
 * function, the web site contacted, and an out-of-date version with an hour margin.
 */
using System;
using System.Net.NetworkInformation;

namespace DrameDor
{
    public class Online
    {
        public Online()
        {

        }

        private static string strCallingProcess;		// File that is calling into Online.cs functions (so errors can be caught)
        private static string strCallingFunction;		// Function that is calling into Online.cs functions (so errors can be caught)
        private static string strWebSite;				// Web site being communicated with
        private static Version verOutDate;
        private static int iOutDateMargin;				// App considered out of date. w/ this many hours lead time.
    }
}
