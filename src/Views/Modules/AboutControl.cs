/*
 * Lays out a scrolling top-down column in the constructor: logo, version label, three clickable
 * links, five text lines, and a row holding the Android and iOS download images. All text comes
 * from StringId and all images from Resources. Each link opens its address with Process.Start and
 * logs any failure instead of raising it.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using log4net;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Views.Modules;

/// <summary>
/// About the program: version, links, company and the mobile app's download codes.
/// </summary>
public class AboutControl : TutorialControl {
    private static readonly ILog _logger = LogManager.GetLogger(typeof(AboutControl));

    public AboutControl() {
        var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(24), AutoScroll = true };
        layout.Controls.Add(new PictureBox { Image = Resources.OnCallLogo, SizeMode = PictureBoxSizeMode.AutoSize });
        layout.Controls.Add(new Label { Name = "versionLabel", Text = StringId.ApplicationNameWithVersion, AutoSize = true });
        AddLink(layout, StringId.OfficialWebsite, StringId.OfficialWebsiteUrl);
        AddLink(layout, StringId.ZalbeDexDiabetesPlatform, StringId.ZalbeDexDiabetesPlatformUrl);
        AddLink(layout, StringId.DigitalDiabetesManagement, StringId.DigitalDiabetesManagementUrl);
        // These five strings each become a plain label below the links, in this order.
        foreach (string text in new[] { StringId.Copyright, StringId.CompanyAddress, StringId.CompanyEmail, StringId.CompanyPhone, StringId.AppName }) {
            layout.Controls.Add(new Label { Text = text, AutoSize = true });
        }
        var apps = new FlowLayoutPanel { AutoSize = true };
        apps.Controls.Add(new Label { Text = StringId.Android, AutoSize = true });
        apps.Controls.Add(new PictureBox { Image = Resources.QrcodeDownloadAndroid, SizeMode = PictureBoxSizeMode.AutoSize });
        apps.Controls.Add(new Label { Text = StringId.IOS, AutoSize = true });
        apps.Controls.Add(new PictureBox { Image = Resources.QrcodeDownloadIOS, SizeMode = PictureBoxSizeMode.AutoSize });
        layout.Controls.Add(apps);
        Controls.Add(layout);
    }

    private static void AddLink(Control parent, string label, string url) {
        // The shown text joins label and address, and LinkLabel's default link area covers all of
        // it.
        var link = new LinkLabel { Text = label + ": " + url, AutoSize = true };
        link.LinkClicked += (sender, e) => {
            // An exception from opening the address would otherwise escape the click handler; here
            // it is logged together with the address and the click does nothing more.
            try {
                Process.Start(url);
            } catch (Exception error) {
                LogUtil.Error(_logger, error, url);
            }
        };
        parent.Controls.Add(link);
    }
}
