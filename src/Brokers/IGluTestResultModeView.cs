namespace ZalbeDex.UploadMeterData.Brokers
{
    /// <summary>
    /// Receives each record as the transfer parses it.
    /// </summary>
    public interface IGluTestResultModeView
    {
        void AddModel(IGluTestResultModel model);
    }
}
