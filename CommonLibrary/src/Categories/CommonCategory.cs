/*
 * Shared task helpers: LogException writes the fault of a task that fails, so a task nobody awaits
 * does not lose its exception silently.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace CommonLibrary.Categories
{
    public static class CommonCategory
    {
        public static void LogException(Task task)
        {
            task?.ContinueWith(t => Trace.TraceError(t.Exception?.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
