namespace ZalbeDex.UploadMeterData.Services {
    /// <summary>
    /// The signed-in session; registered once a sign-in succeeds.
    /// </summary>
    public interface ISecuredObjectSpaceService {
        string UserName { get; }
    }
}
