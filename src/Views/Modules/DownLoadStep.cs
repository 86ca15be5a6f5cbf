namespace ZalbeDex.UploadMeterData.Views.Modules
{
    /// <summary>
    /// The upload guide's steps, in order; StepIndex holds one of these.
    /// </summary>
    public enum DownLoadStep
    {
        StepSelectDevice,
        StepDeviceConnected,
        StepDataDownloadSucceeded,
        StepQualifiedData
    }

    /// <summary>
    /// The guide images, one a step, cycled from ImageDefault to ImageCompleted.
    /// </summary>
    public enum OnCallMeterImageType
    {
        ImageDefault,
        ImageConnected,
        ImageDownloaded,
        ImageCompleted
    }
}
