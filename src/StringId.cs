using ZalbeDex.UploadMeterData.Properties;
using System.Reflection;

namespace ZalbeDex.UploadMeterData
{
    public static class StringId
    {
        /// <summary>
        /// Also the prefix of ApplicationNameWithVersion, so the window title and the logged
        /// version share this one resource.
        /// </summary>
        public static string ApplicationName { get { return Resources.common_default_text_applicationName; } }
        public static string Meters { get { return Resources.upload_meters_text_title; } }
        public static string Guide { get { return Resources.upload_guide_text_title; } }
        public static string ChangeUser { get { return Resources.home_header_toolTip_changeUser; } }
        public static string ChangeTheme { get { return Resources.home_header_toolTip_changeTheme; } }
        public static string ConnectMeter { get { return Resources.upload_guide_step_connectMeter; } }
        public static string StartDownload { get { return Resources.upload_guide_step_startDownload; } }
        public static string FinishedDownload { get { return Resources.upload_guide_step_downloadedSuccessfully; } }
        public static string UploadDatas { get { return Resources.upload_guide_step_uploadData; } }
        public static string Back { get { return Resources.upload_guide_button_back; } }
        public static string Download { get { return Resources.upload_guide_button_download; } }
        public static string Upload { get { return Resources.home_menu_text_upload; } }
        public static string Export { get { return Resources.upload_guide_button_export; } }
        public static string Next { get { return Resources.upload_guide_button_next; } }
        public static string Datas { get { return Resources.upload_data_text_title; } }
        public static string ID { get { return Resources.upload_data_text_id; } }
        public static string Value { get { return Resources.upload_data_text_result; } }
        public static string Period { get { return Resources.upload_data_text_period; } }
        public static string Unit { get { return Resources.upload_data_text_unit; } }
        public static string Time { get { return Resources.upload_data_text_time; } }
        public static string TestType { get { return Resources.upload_data_text_testType; } }
        public static string Glu { get { return Resources.upload_data_text_glu; } }
        public static string Ket { get { return Resources.upload_data_text_ket; } }
        public static string Ua { get { return Resources.upload_data_text_ua; } }
        public static string Control { get { return Resources.upload_data_text_control; } }
        public static string UnitSettings { get { return Resources.upload_data_text_unitSettings; } }
        public static string GlucoseUnit { get { return Resources.upload_data_text_glucoseUnit; } }
        public static string KetoneUnit { get { return Resources.upload_data_text_ketoneUnit; } }
        public static string MmolL { get { return Resources.upload_data_text_mmolL; } }
        public static string MgDl { get { return Resources.upload_data_text_mgDl; } }
        /// <summary>
        /// Returned as stored, like LengthErrorTemplate; any value substitution is left to the
        /// caller.
        /// </summary>
        public static string TotalTemplate { get { return Resources.upload_data_text_totalTemplete; } }
        public static string Login { get { return Resources.login_default_button_login; } }
        public static string EnterYourAccount { get { return Resources.login_default_text_enterAccount; } }
        /// <summary>
        /// Reads the mail text resource, the same label that CompanyEmail uses as its prefix, so
        /// the login name field carries the mail label.
        /// </summary>
        public static string UserName { get { return Resources.common_default_text_mail; } }
        public static string Password { get { return Resources.login_default_text_password; } }
        public static string RememberMe { get { return Resources.login_default_checkbox_rememberMe; } }
        public static string ExitMessage { get { return Resources.component_messageDialog_text_exitMessage; } }
        public static string PleaseWait { get { return Resources.component_loadDialog_text_default; } }
        public static string DeviceResponseTimeout { get { return Resources.upload_meters_tip_deviceResponseTimeout; } }
        public static string NotFindMeter { get { return Resources.upload_guide_tip_notFoundMeterError; } }
        public static string SelectWrongMeter { get { return Resources.upload_guide_tip_deviceSelectedError; } }
        public static string UploadSuccess { get { return Resources.upload_guide_tip_uploadSuccessfully; } }
        public static string Tip { get { return Resources.component_messageDialog_title_tip; } }
        public static string Error { get { return Resources.component_messageDialog_title_error; } }
        /// <summary>
        /// These getters return a string only when read, so text already on screen keeps its old
        /// language after a switch.
        /// </summary>
        public static string MakeSureSwitchLanguageAndRestart { get { return Resources.home_dialog_tip_effectiveLanguage; } }
        public static string SwitchLanguage { get { return Resources.home_header_toolTip_switchLanguage; } }
        public static string AccountNotEmpty { get { return Resources.login_default_tip_inputEmptyError; } }
        public static string NoDriver { get { return Resources.upload_guide_tip_noDriverError; } }
        public static string ApplicationNameWithVersion { get { return StringId.ApplicationName + " V" + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, Assembly.GetExecutingAssembly().GetName().Version.ToString().Length - 2); } }
        public static string OfficialWebsite { get { return Resources.about_default_label_officialWebsite; } }
        /// <summary>
        /// A fixed literal rather than a resource, so every language gets the same link; its
        /// localized caption comes from OfficialWebsite.
        /// </summary>
        public static string OfficialWebsiteUrl { get { return "http://www.meter-vendor.example/"; } }
        public static string ZalbeDexDiabetesPlatform { get { return Resources.about_default_label_zalbeDexDiabetesPlatform; } }
        /// <summary>
        /// Paired with the caption property above it, and like that link it does not vary by
        /// culture.
        /// </summary>
        public static string ZalbeDexDiabetesPlatformUrl { get { return "https://platform.vendor-cloud.example/"; } }
        public static string DigitalDiabetesManagement { get { return Resources.about_default_label_digitalDiabetesManagement; } }
        public static string DigitalDiabetesManagementUrl { get { return "https://www.vendor-cloud.example/"; } }
        /// <summary>
        /// Reads the first AssemblyCopyrightAttribute declared directly on the executing assembly;
        /// the assembly must carry one, because indexing an empty result throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string Copyright { get { return ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false) [0]).Copyright; } }
        /// <summary>
        /// Joins two localized resources with a colon, so both halves change language together.
        /// </summary>
        public static string CompanyAddress { get { return Resources.about_default_label_address + ": " + Resources.about_default_label_companyAddress; } }
        /// <summary>
        /// Only the mail label in front is localized; the text after the colon is fixed.
        /// </summary>
        public static string CompanyEmail { get { return Resources.common_default_text_mail + ": marketing@meter-vendor.example"; } }
        /// <summary>
        /// As with the mail line, only the phone label is localized and the rest is fixed.
        /// </summary>
        public static string CompanyPhone { get { return Resources.about_default_label_phone + ": +00-000-0000-0000"; } }
        public static string AppName { get { return Resources.about_default_label_appName; } }
        public static string Android { get { return Resources.about_default_label_android; } }
        public static string IOS { get { return Resources.about_default_label_ios; } }
        public static string About { get { return Resources.home_menu_text_about; } }
        public static string CrcError { get { return Resources.upload_guide_tip_dataCrcError; } }
        public static string CmdError { get { return Resources.upload_guide_tip_dataCmdError; } }
        public static string EmailError { get { return Resources.login_default_tip_wrongEmail; } }
        /// <summary>
        /// Returned unformatted; callers fill in any lengths themselves.
        /// </summary>
        public static string LengthErrorTemplate { get { return Resources.common_default_tip_lengthErrorTemplete; } }
        public static string PleaseInputKeyword { get { return Resources.upload_guide_input_enterKeyword; } }
        public static string NoData { get { return Resources.upload_guide_tip_noData; } }
        /// <summary>
        /// Export results use three separate resources, one each for success, failure and
        /// cancellation.
        /// </summary>
        public static string ExportSuccess { get { return Resources.upload_guide_tip_exportSuccess; } }
        public static string ExportFailed { get { return Resources.upload_guide_tip_exportFailed; } }
        public static string ExportCancelled { get { return Resources.upload_guide_tip_exportCancelled; } }
    }
}
