/*
 * Holds a user name fixed at construction; RegisterService adds a new instance to the default
 * DevExpress ServiceContainer for later lookups.
 */
using DevExpress.Mvvm;

namespace ZalbeDex.UploadMeterData.Services {
    public class SecuredObjectSpaceService : ISecuredObjectSpaceService {
        public SecuredObjectSpaceService(string userName) {
            UserName = userName;
        }

        public string UserName { get; private set; }

        public static void RegisterService(string userName) {
            ServiceContainer.Default.RegisterService(new SecuredObjectSpaceService(userName));
        }
    }
}
