/*
 * Finds which method called into some code by walking a fresh stack trace. AtAssemblyExit makes
 * two passes over the frames. The first moves forward to the first frame declared in the given
 * assembly, and the second continues to the first frame declared outside it whose type name lacks
 * "Harmony". NthFrame reads one frame by index, and MatchesAny tests that frame's class and method
 * names against lists of substrings. It logs and returns false on any exception.
 */
using System;
using System.Diagnostics;
using System.Linq;

public class CallerInfo
{
    public CallerInfo(string className, string methodName)
    {
        ClassName = className;
        MethodName = methodName;
    }
    
    public string ClassName { get; }  
    public string MethodName { get; }  
  
    public static readonly CallerInfo Unknown = new CallerInfo("Unknown", "Unknown");

    public static CallerInfo AtAssemblyExit(System.Reflection.Assembly exitAssembly)
    {
        // Frame 0 is this method, so the scan starts at 1.
        var stackTrace = new StackTrace(false);
        
        // ignore first few frames
        int start = 1;
        
        // skip until we reach the exit assembly
        while (start < stackTrace.FrameCount)
        {
            var frame = stackTrace.GetFrame(start);
            if (frame == null)
            {
                start++;
                continue;
            }

            var method = frame.GetMethod();
            
            if (method.DeclaringType != null &&
                method.DeclaringType.Assembly == exitAssembly)
                break;
            
            start++;
        }
        
        // find first outside frame
        while (start < stackTrace.FrameCount)
        {
            var frame = stackTrace.GetFrame(start);
            if (frame == null)
            {
                start++;
                continue;
            }

            var method = frame.GetMethod();

            // Types whose full name contains "Harmony" are skipped, so the search passes over them
            // to the next frame.
            if (method.DeclaringType != null &&
                method.DeclaringType.Assembly != exitAssembly && 
                !method.DeclaringType.FullName.Contains("Harmony"))
                return new CallerInfo(
                    method.DeclaringType.FullName,
                    method.Name);
            
            start++;
        }

        // This is also reached when the exit assembly never appears, because the first loop then
        // consumes every frame.
        return Unknown;
    }
    
    public static CallerInfo NthFrame(int frameIndex)
    {
        // Indices count from here: 0 is NthFrame. When called through MatchesAny, 1 is MatchesAny
        // and 2 is MatchesAny's caller.
        var stackTrace = new StackTrace(false);
        var frame = stackTrace.GetFrame(frameIndex);
        if (frame == null)
            return Unknown;

        var method = frame.GetMethod();
        if (method == null)
            return Unknown;

        return new CallerInfo(
            method.DeclaringType.FullName,
            method.Name);
    }

    public static bool MatchesAny(int frameIndex, string[] classNames, string[] methodNames)
    {
        try
        {
            var caller = NthFrame(frameIndex);
            if (caller == null)
                return false;
        
            // Matching is by substring, so "Save" matches "SaveConfig". Empty arrays give false.
            return
                classNames.Any(m => caller.ClassName.Contains(m))
                || methodNames.Any(m => caller.MethodName.Contains(m));
        }
        catch (Exception e)
        {
            HarmonyLib.FileLog.Debug("MatchesAny exception: "+e.Message);
        }
        
        return false;
    }
}
