/*
 * Declares sign-in through a view or by account and password, a default-password check, and the
 * LoginSuccessed subject.
 */
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Services {
    public interface ILoginService {
        bool Login(string name = "", bool showView = true, bool fromUpload = false);
        bool IsDefaultPassword(string name);
        Task<bool> Login(string account, string password);
        Subject<bool> LoginSuccessed { get; set; }
    }
}
