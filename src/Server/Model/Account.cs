/*
 * Holds a username and a password as two settable strings.
 */
namespace ZalbeDex.UploadMeterData.Server.Model {
    public class Account {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
