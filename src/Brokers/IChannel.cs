namespace ZalbeDex.UploadMeterData.Brokers
{
    /// <summary>
    /// A byte channel to the meter, such as a serial port.
    /// </summary>
    public interface IChannel
    {
        bool IsOpen { get; }
        void Open();
        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);
        void Close();
    }
}
