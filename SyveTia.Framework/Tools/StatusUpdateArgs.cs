using System;

namespace SyveTia.Tools
{
    /// <summary>
    /// A tool adapter's progress: current within min to max, and the messages to show.
    /// </summary>
    public class StatusUpdateArgs : EventArgs
    {
        public StatusUpdateArgs(int min, int max, int current, string[] message)
        {
            Min = min;
            Max = max;
            Current = current;
            Message = message;
        }

        public int Min { get; }

        public int Max { get; }

        public int Current { get; }

        public string[] Message { get; }
    }
}
