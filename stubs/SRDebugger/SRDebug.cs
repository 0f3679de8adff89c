// Stand-in for SRDebugger (SRDebug, SRDebugger, SRDebugger.Services): there is no debug panel here; a bug report sheet is refused.
using SRDebugger;
using SRDebugger.Services;
using UnityEngine;

public static class SRDebug
{
    static readonly IDebugService service = new HeadlessDebugService();
    public static void Init() { }
    public static IDebugService Instance => service;
}

namespace SRDebugger
{
    public delegate void ActionCompleteCallback(bool success);
}

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        void ShowBugReportSheet(ActionCompleteCallback onComplete = null, bool takeScreenshot = true, string descriptionContent = null);
    }

    /// <summary>Logs a warning and reports failure (onComplete(false)) at once.</summary>
    internal sealed class HeadlessDebugService : IDebugService
    {
        public void ShowBugReportSheet(ActionCompleteCallback onComplete = null, bool takeScreenshot = true, string descriptionContent = null)
        {
            Debug.LogWarning("SRDebugger: no bug report sheet can be shown here (headless).");
            onComplete?.Invoke(false);
        }
    }
}
