using System.Collections.Concurrent;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Presentation.Tests.AutomaticDialogs;

/// <summary>Keeps the logged lines for a test to read.</summary>
sealed class ListLogger : ILogger
{
    public ConcurrentQueue<string> Lines { get; } = new();

    public void LogDebug(string message) => Lines.Enqueue(message);
    public void LogInfo(string message) => Lines.Enqueue(message);
    public void LogWarn(string message) => Lines.Enqueue(message);
    public void LogWarn(string message, Exception exception) => Lines.Enqueue(message);
    public void LogError(string message) => Lines.Enqueue(message);
    public void LogError(string message, Exception exception) => Lines.Enqueue(message);
}
