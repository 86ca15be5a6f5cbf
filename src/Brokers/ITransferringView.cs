namespace ZalbeDex.UploadMeterData.Brokers
{
    /// <summary>
    /// Follows a transfer: started on the first data, the count of records so far, and the end.
    /// </summary>
    public interface ITransferringView
    {
        void Start();
        void Transferring(int count);
        void Finish(bool error);
    }
}
