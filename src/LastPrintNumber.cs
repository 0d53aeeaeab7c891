/*
 * Plain data record pairing an id and object name with the last number printed for them.
 */
using System;

namespace Pelmevia.ZenviNix
{
    /// <summary>
    ///   latest  number
    /// </summary>
    internal class LastPrintNumber
    {
        public Guid Id;
        public string ObjectName;
        public int LastPrintedNumber;
    }
}
