namespace SOLRELIO.Util
{
    /// <summary>
    /// Kind of log a message is written to.
    /// </summary>
    public enum LogType
    {
        Application = 0,
        Traffic = 1,
        FILE,
        FileOnly,
        FileAndServer,
        FileAndConsole,
        ConsoleFile,
        CONSOLE,
        Local,
        INTERNAL,
        System,
        Both,
        Major,
        Communication,
        CONFIG,
        ErrorLog,
        ERROR,
        Error = ERROR,
        FATAL,
        ULTRA
    }
}
