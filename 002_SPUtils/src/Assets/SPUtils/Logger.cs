/*
 * Wraps Unity's Debug logging with an on/off switch and appends the calling method, its source
 * line and, on the thread recorded by Init, the frame count and deltaTime. Public methods format
 * their arguments and call GetDebugInfo, which skips a fixed number of stack frames to reach the
 * caller. Init should run on the main thread first; otherwise an error is logged once and frame
 * data shows -1. Error and exception logging ignores the switch.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace JALVAVEL {

// Functions must advance the stack by 2 frames to compensate for the LogX() function calls:
//
// * Functions called from _this_ class must use skipFrames=_2_.
// * Functions called from _outside_ this class must use skipFrames=_3_.
//
// For example, if function Bar() calls LogX() functions then:
//
//     [skipFrames=1] Bar
//     [skipFrames=2] LogX
//     [skipFrames=3] Bar.caller

public static class Logger
{
    /// <summary>
    /// Null until Init runs; compared with the current thread's id to decide whether Unity's Time
    /// values are read.
    /// </summary>
    private static int? ManagedThreadId = null;
    private static bool enabled_ = true;
    /// <summary>
    /// Keeps the missing-Init error to a single report.
    /// </summary>
    private static bool warned = false;

    public static bool enabled
    {
        get { return Logger.enabled_; }
        set { Logger.enabled_ = value; }
    }

    private enum Type { Info, Warning, Error };

    public static void Init()
    {
        // Later calls keep the first recorded thread id.
        if (ManagedThreadId != null) return;
        ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    private static bool isMainThread()
    {
        if (ManagedThreadId == null && !warned)
        {
            warned = true;
            UnityEngine.Debug.LogError("Call Logger.Init() from the main thread first.");
        }

        return (Thread.CurrentThread.ManagedThreadId == ManagedThreadId);
    }

    private static string GetDebugInfo(int skipFrames)
    {
        // https://docs.microsoft.com/en-us/dotnet/standard/diagnostics/exploring-debug-classes

        StackTrace stackTrace = new StackTrace(skipFrames, true);
        // A skip count deeper than the stack leaves no frames.
        if (stackTrace.FrameCount == 0) return "Unknown";
        StackFrame frame = stackTrace.GetFrame(0);

        // Off the recorded thread, frame and deltaTime both print as -1.
        bool mainThread = isMainThread();
        return String.Format(
            "(at {0}.{1}():{2} frame={3} deltaTime={4:f5})",
            frame.GetMethod().DeclaringType.Name,
            frame.GetMethod().Name,
            frame.GetFileLineNumber(),
            mainThread ? Time.frameCount : -1,
            mainThread ? Time.deltaTime : -1.0f);
    }

    public static void LogFormat(string format, params object[] args)
    {
        if (!enabled) return;
        // Skipping 2 drops GetDebugInfo and LogFormat, so frame 0 is the caller of LogFormat.
        UnityEngine.Debug.Log(String.Format("{0} {1}", String.Format(format, args), GetDebugInfo(2)));
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        if (!enabled) return;
        UnityEngine.Debug.LogWarning(String.Format("{0} {1}", String.Format(format, args), GetDebugInfo(2)));
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        // No enabled check, so errors are logged even when logging is switched off.
        UnityEngine.Debug.LogError(String.Format("{0} {1}", String.Format(format, args), GetDebugInfo(2)));
    }

    public static void Log(object arg)
    {
        if (!enabled) return;
        LogInternal(Logger.Type.Info, arg);
    }

    public static void LogWarning(object arg)
    {
        if (!enabled) return;
        LogInternal(Logger.Type.Warning, arg);
    }

    public static void LogError(object arg)
    {
        LogInternal(Logger.Type.Error, arg);
    }

    public static void LogException(Exception e)
    {
        UnityEngine.Debug.LogException(e);
    }

    private static void LogInternal(Logger.Type type, params object[] args)
    {
        // Nothing is logged for an empty argument list.
        if (args.Length == 0) return;

        string format = "{0}";
        // Builds "{0}, {1}, {2}" for three arguments; a single argument from Log keeps "{0}".
        for (int i = 1; i < args.Length; i++) format += ", {" + i + "}";

        // Skipping 3 drops GetDebugInfo, LogInternal and the public Log method, leaving that
        // method's caller.
        string message = String.Format("{0} {1}", String.Format(format, args), GetDebugInfo(3));
        if (type == Logger.Type.Info)
        {
            UnityEngine.Debug.Log(message);
        }
        else if (type == Logger.Type.Warning)
        {
            UnityEngine.Debug.LogWarning(message);
        }
        else if (type == Logger.Type.Error)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
} // class Logger

} // namespace JALVAVEL
