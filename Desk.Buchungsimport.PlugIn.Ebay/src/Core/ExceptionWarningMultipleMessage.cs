using System.Collections.Generic;

namespace Desk.Buchungsimport.Core
{
    /// <summary>
    /// Collects the warnings and errors of one import run, in the order they were added.
    /// </summary>
    public class ExceptionWarningMultipleMessage
    {
        public List<string> Messages { get; } = new List<string>();

        public void Add(string message)
        {
            Messages.Add(message);
        }
    }
}
