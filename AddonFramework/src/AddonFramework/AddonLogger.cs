/*
 * Writes log lines tagged with channel and logger id to the trace listeners and the Harmony file
 * log, gated by a static channel mask. Every call also echoes to the console, and warnings, info
 * and errors also become Sentry breadcrumbs.
 */
using System;
using System.Diagnostics;
using HarmonyLib;
using Sentry;

namespace AddonFramework
{
  public class AddonLogger
  {
    /// <summary>
    /// Bit mask shared by all loggers. A channel is written only when its flag overlaps this mask,
    /// unless propagation is forced.
    /// </summary>
    public static LogChannel ChannelFilter;

    public AddonLogger(string id)
      => LoggerId = id;

    private string LoggerId { get; }

    private void Write(LogChannel channel, Func<string> message, bool forcePropagation = false)
    {
      if(!forcePropagation && (channel & ChannelFilter) == 0) return;

      var msgStr = $"[{channel}:{LoggerId}] {message()}";
      Trace.WriteLine(msgStr);
      FileLog.Log(msgStr);
    }

    public void Debug(string message)
    {
      Write(LogChannel.Debug, () => message);
      // The console echo and breadcrumbs run even when the channel filter drops the message.
      Console.WriteLine("Debug: " + message);
    }

    public void Warn(string message)
    {
      Write(LogChannel.Warn, () => message);
      Console.WriteLine("Warning: " + message);
      SentrySdk.AddBreadcrumb(message, "warning");
    }

    public void Info(string message)
    {
      Write(LogChannel.Info, () => message);
      Console.WriteLine("Info: " + message);
      SentrySdk.AddBreadcrumb(message, "info");
    }

    public void Error(string message)
    {
      Write(LogChannel.Error, () => message);
      Console.WriteLine("Error: " + message);
      SentrySdk.AddBreadcrumb(message, "error");
    }
  }
}
