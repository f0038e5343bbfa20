/*
 * Event data carrying one URL, fixed when the object is created.
 */
using System;

namespace Obsalin
{
    public class ObsalinEventArgs : EventArgs
    {
        public ObsalinEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
