namespace SOLRELIO.Util
{
    /// <summary>
    /// Kind of log a message is written to.
    /// </summary>
    public enum LogType
    {
        Application = 0,
        Traffic = 1
    }
}
