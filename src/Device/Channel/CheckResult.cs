namespace ZalbeDex.UploadMeterData.Device.Channel
{
    /// <summary>
    /// Outcome of the meter check; each error names the step that failed.
    /// </summary>
    public enum CheckResult
    {
        OK,
        ErrorDriver,
        ErrorConnect,
        ErrorSn,
        ErrorName,
        ErrorTime
    }
}
