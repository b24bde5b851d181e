// Stand-in for the Plugin.Segmented.Control package (not served here): only the members DorviRen calls.
using System;

namespace Plugin.Segmented.Event
{
    /// <summary>
    /// Sent with SegmentedControl.OnSegmentSelected: the segment now chosen.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(int iNewValue)
        {
            NewValue = iNewValue;
        }

        /// <summary>
        /// Index of the segment now chosen.
        /// </summary>
        public int NewValue { get; }
    }
}
