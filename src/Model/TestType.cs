namespace ZalbeDex.UploadMeterData.Model
{
    /// <summary>
    /// What a record measures: glucose, ketone or uric acid.
    /// </summary>
    public enum TestType
    {
        GLU,
        KET,
        UA
    }
}
