/*
 * Named logs that write "name: message" lines to System.Diagnostics.Trace; GetLog makes a new log
 * on each call, and QualeniaLogger.Log writes through one shared log named app.
 */
using System.Diagnostics;

public class QualeniaLog
{
    readonly string mName;

    public QualeniaLog(string name)
    {
        mName = name;
    }

    public void Log(string message)
    {
        Trace.WriteLine(mName + ": " + message);
    }

    public void Log(string format, params object[] args)
    {
        // Formats first, so the arguments fill the placeholders before the name prefix is added.
        Log(string.Format(format, args));
    }
}

public static class QualeniaLogger
{
    static QualeniaLog sDefault = new QualeniaLog("app");

    public static QualeniaLog GetLog(string name)
    {
        return new QualeniaLog(name);
    }

    public static void Log(string message)
    {
        sDefault.Log(message);
    }
}
