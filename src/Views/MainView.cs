using System;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.XtraBars.Navigation;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Views.Navigation;

namespace ZalbeDex.UploadMeterData.Views;

/// <summary>
/// The main window: the navigation bar on the left, the chosen module beside it, and the sign-in
/// view as the start page.
/// </summary>
public class MainView : Form {
    private readonly Panel _modulePanel;

    public MainView() {
        Text = StringId.ApplicationNameWithVersion;
        ClientSize = new System.Drawing.Size(1000, 680);
        StartPosition = FormStartPosition.CenterScreen;

        _modulePanel = new Panel { Dock = DockStyle.Fill };
        Controls.Add(_modulePanel);

        NavigationBar = new AccordionControl { Dock = DockStyle.Left, Width = 160 };
        NavigationBar.AddElements(new NavigationBarView().NavigationBarViewItems);
        NavigationBar.ElementClick += (sender, e) => ShowModule((string)e.Element.Tag);
        Controls.Add(NavigationBar);

        var changeUserButton = new Button { Text = StringId.ChangeUser, Dock = DockStyle.Bottom, Height = 36 };
        changeUserButton.Click += (sender, e) => LoginService.Login(Settings.Default.UserName);
        NavigationBar.Controls.Add(changeUserButton);
    }

    public AccordionControl NavigationBar { get; }

    public Control CurrentModule { get; private set; }

    private ILoginService LoginService => ServiceContainer.Default.GetService<ILoginService>();

    /// <summary>Shows the module of Views.Modules named by a navigation element's Tag.</summary>
    public void ShowModule(string moduleName) {
        CurrentModule?.Dispose();
        CurrentModule = (Control)Activator.CreateInstance(Type.GetType(typeof(MainView).Namespace + ".Modules." + moduleName, true));
        CurrentModule.Dock = DockStyle.Fill;
        _modulePanel.Controls.Add(CurrentModule);
    }

    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);
        NavigationBar.SelectElement(NavigationBar.Elements[0]);
    }

    protected override void OnShown(EventArgs e) {
        base.OnShown(e);
        // The sign-in is the start page: closing it (and answering yes) ends the program.
        if (!LoginService.Login()) Close();
    }
}
