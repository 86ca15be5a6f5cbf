/*
 * Exercises sign-in, server reference data and record upload against a cloud server, going through
 * the program's own services and view models rather than raw HTTP. Every test begins with a
 * sign-in attempt. That attempt goes either through the sign-in view model on the UI thread via
 * SignIn, or directly through the fixture's login service. The tests then read state the program
 * keeps in shared singletons: ServerManager.Instance, the service container and Settings.Default.
 * Because that state outlives a test, the test that repoints the server configuration puts it back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using RestEase;
using Xunit;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Server;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.ViewModels;

namespace ZalbeDex.UploadMeterData.Tests;

/// <summary>Sign-in, server data and upload against the cloud stand-in, through the program's own services.</summary>
[Collection("App")]
public class CloudTests : AppTests {
    public CloudTests(AppFixture app) : base(app) {
    }

    /// <summary>
    /// Resolved on every access rather than cached, so it always reflects what the service
    /// container holds at that moment.
    /// </summary>
    private IServerDataService DataService => ServiceContainer.Default.GetService<IServerDataService>();

    /// <summary>Signs in through the sign-in view's model as its Login button does.</summary>
    private LoginViewModel SignIn(string account, string password, bool rememberMe = false) {
        // The model's fields are set and Login is called inside _app.Ui because the model is bound
        // to UI controls. Callers then wait on the view closing or on a message rather than
        // assuming the outcome is already there.
        var view = _app.LoginView();
        LoginViewModel viewModel = view.ViewModel;
        _app.Ui(() => {
            viewModel.UserName = account;
            viewModel.Password = password;
            viewModel.RememberMe = rememberMe;
            viewModel.Login();
        });
        return viewModel;
    }

    [Fact]
    public void SignInClosesTheViewAndRemembersTheAccountOnlyWhenAsked() {
        // Without RememberMe, the stored user name stays empty while the secured object space
        // service still reports the signed-in account. 301 is the user id later queries in this
        // class use for this account.
        LoginViewModel viewModel = SignIn("bob@example.com", "bob-pass");
        AppFixture.WaitUntil(() => _app.OpenView<Views.LoginView>() == null, "sign-in view closed");
        Assert.True(viewModel.LoginResult);
        Assert.Equal("bob@example.com", ServiceContainer.Default.GetService<ISecuredObjectSpaceService>().UserName);
        Assert.Equal("", Settings.Default.UserName);
        Assert.Equal(301, ServerManager.Instance.UserId);

        // Signing in again with RememberMe set is expected to make Settings.Default keep the
        // account name.
        SignIn("alice@example.com", "alice-pass", rememberMe: true);
        AppFixture.WaitUntil(() => _app.OpenView<Views.LoginView>() == null, "sign-in view closed");
        Assert.Equal("alice@example.com", Settings.Default.UserName);
    }

    [Fact]
    public void WrongPasswordShowsTheServiceError() {
        // The service's error text is expected both as a shown message and in Error, and the
        // sign-in view stays open for another try.
        LoginViewModel viewModel = SignIn("alice@example.com", "wrong-pass");
        _app.Messages.WaitFor("Bad credentials");
        Assert.False(viewModel.LoginResult);
        Assert.Equal("Bad credentials", viewModel.Error);
        Assert.NotNull(_app.OpenView<Views.LoginView>());
    }

    [Fact]
    public void SignInFetchesTheUsersPeriods() {
        SignIn("alice@example.com", "alice-pass");
        AppFixture.WaitUntil(() => _app.OpenView<Views.LoginView>() == null, "sign-in view closed");
        // Periods arrive after the view closes, so the test polls until 06:00 resolves to Fasting.
        // The model's Period is then expected to map 15:00 to Any time and 23:30 to Night.
        AppFixture.WaitUntil(() => DataService.GetTestPeriod(TimeSpan.FromHours(6)).concept.name == "Fasting", "the stand-in's periods");
        Assert.Equal("Any time", new GluTestResultModel { TestTime = "2024-03-15 15:00" }.Period);
        Assert.Equal("Night", new GluTestResultModel { TestTime = "2024-03-15 23:30" }.Period);
        Assert.Equal("mg/dL", DataService.UnitMg.name);
    }

    [Fact]
    public async Task UploadedRecordsComeBackFromTheServer() {
        await _app.LoginService.Login("bob@example.com", "bob-pass");
        // The first and third records share 08:30. The query below expects only 125 and 135 back,
        // so the later value for a repeated time is expected to replace the earlier one, with
        // results in time order.
        var records = new List<IGluTestResultModel> {
            new GluTestResultModel { TestTime = "2024-03-15 08:30", Result = "120" },
            new GluTestResultModel { TestTime = "2024-03-15 09:00", Result = "135" },
            new GluTestResultModel { TestTime = "2024-03-15 08:30", Result = "125" }
        };
        Assert.True(await DataService.UploadRecords("SN-CLOUD-01", records));

        List<ObsDetailItem> stored = await ServerManager.Instance.GetRecords(new RequestRecords {
            UserId = 301, ConceptId = 1003, RawData = true, BeginTime = "2024-03-15T00:00:00.000Z", EndTime = "2024-03-15T23:59:59.000Z"
        });
        Assert.Equal(new[] { "125", "135" }, stored.Select(item => item.obsValue));
        Assert.All(stored, item => Assert.Equal("SN-CLOUD-01", item.meter));
        // The local time 08:30 is expected back as 08:30 with a Z suffix, so no time-zone shift is
        // expected on the way.
        Assert.Equal("2024-03-15T08:30:00.000Z", stored[0].obsDatetime);

        // An ObsItem uploaded straight through ServerManager, bypassing the data service, must
        // also be readable back by its concept id.
        Assert.True(await ServerManager.Instance.UploadRecords(new RequestUploadRecords {
            obs = new List<ObsItem> { new ObsItem { conceptId = 1009, unitId = 2, value = "99", meter = "SN-CLOUD-02", obsDatetime = "2024-03-16T10:00:00.000Z", userId = 301 } }
        }));
        Assert.Equal("99", (await ServerManager.Instance.GetRecords(new RequestRecords {
            UserId = 301, ConceptId = 1009, BeginTime = "2024-03-16T00:00:00.000Z", EndTime = "2024-03-16T23:59:59.000Z"
        })).Single().obsValue);
    }

    [Fact]
    public async Task PropertiesComeFromTheDataFile() {
        await _app.LoginService.Login("bob@example.com", "bob-pass");
        // The expected names and their order are those of the data file the fixture's server was
        // started with.
        Assert.Equal(new[] { "mmol/L", "mg/dL" }, (await ServerManager.Instance.GetUnitProperties()).Select(unit => unit.name));
        Assert.Equal(new[] { "After breakfast", "Any time" }, (await ServerManager.Instance.GetUserBgmProperties(301, true)).Select(period => period.concept.name));
        Assert.Equal("mg/dL", (await ServerManager.Instance.GetUserUnitProperties(301)).Single().unit.name);
    }

    [Fact]
    public async Task ExpiredTokenAsksForSignInAgain() {
        bool expired = false;
        // The subscription is made before sign-in so a TokenExpired value raised at any point is
        // caught. Disposing it stops the lambda from writing to the local after the block.
        using (ServerManager.Instance.TokenExpired.Subscribe(value => expired = value)) {
            // This account's token is expected to lapse within the 1.7 second wait, so the next
            // request fails and TokenExpired reports true.
            await _app.LoginService.Login("short@example.com", "alice-pass");
            await Task.Delay(1700);
            await Assert.ThrowsAnyAsync<Exception>(() => ServerManager.Instance.GetUnitProperties());
            Assert.True(expired);
        }
        // A lapsed token also reopens the sign-in view, which is closed here so it is not left
        // open for later tests.
        AppFixture.WaitUntil(() => _app.OpenView<Views.LoginView>() != null, "sign-in view opened again");
        _app.Close(_app.OpenView<Views.LoginView>());
    }

    [Fact]
    public async Task UnknownTokenIsRefused() {
        await _app.LoginService.Login("bob@example.com", "bob-pass");
        int port = AppFixture.FreePort();
        // A second server on a free port, loaded from the same data file, never issued this
        // session's token, so it is expected to refuse it.
        var other = AppFixture.StartCloud(port, System.IO.Path.Combine(AppFixture.RepoRoot, "stubs", "CloudServer", "data.json"));
        try {
            // Writing the config and calling Initialize repoints ServerManager at the second
            // server. The finally block undoes both so later tests reach the fixture's server
            // again.
            AppFixture.WriteConfig("http://127.0.0.1:" + port);
            ServerManager.Instance.Initialize();
            bool expired = false;
            using (ServerManager.Instance.TokenExpired.Subscribe(value => expired = value)) {
                var error = await Assert.ThrowsAsync<ApiException>(() => ServerManager.Instance.GetUnitProperties());
                Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
                // An Unauthorized reply for an unknown token must not raise TokenExpired, unlike
                // the lapsed token in the previous test.
                Assert.False(expired);
            }
        } finally {
            other.Kill();
            AppFixture.WriteConfig(_app.CloudUrl);
            ServerManager.Instance.Initialize();
        }
    }
}
