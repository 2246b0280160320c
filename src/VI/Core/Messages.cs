using System.Collections.Generic;

namespace VI.Core
{
    /// <summary>
    /// Messages for the operator, such as alarms raised while screening.
    /// </summary>
    public static class Messages
    {
        public static List<string> Items { get; } = new List<string>();

        public static void Add(string message)
        {
            Items.Add(message);
        }
    }
}
