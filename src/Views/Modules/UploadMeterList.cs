/*
 * Builds the upload guide in code and drives it from ModuleStepProgressBarViewModel. User actions
 * flow into the view model: picking a meter sets CurrentSelectMeter, the step buttons call OnBack,
 * OnNext, OnDownload and OnUpload, and the unit box sets SelectedGlucoseUnit and rebuilds the
 * table. Changes come back through two triggers: StepIndex repaints the step labels and control
 * states, and ImageIndex swaps the guide picture loaded from disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.ViewModels.Mudule;
using ZalbeDex.UploadMeterData.Views.Mudule;

namespace ZalbeDex.UploadMeterData.Views.Modules;

/// <summary>
/// The upload guide: the meters to choose from, the four steps with their guide image, the step
/// buttons, and the downloaded records with their unit setting.
/// </summary>
public class UploadMeterList : TutorialControlBase<ModuleStepProgressBarViewModel> {
    private readonly Label[] _stepLabels;
    private readonly PictureBox _guideImage = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
    private readonly Panel _datasArea = new Panel { Dock = DockStyle.Bottom, Height = 300 };

    public UploadMeterList() {
        mvvmContext.ViewModelType = typeof(ModuleStepProgressBarViewModel);
        // The view model is taken in the constructor, not in OnLoad, because the handlers and the
        // grid below capture it right away.
        fluentAPI = mvvmContext.OfType<ModuleStepProgressBarViewModel>();
        Init();
        ModuleStepProgressBarViewModel viewModel = fluentAPI.ViewModel;

        var meters = new ListView { Dock = DockStyle.Left, Width = 220, MultiSelect = false, HideSelection = false, LargeImageList = new ImageList { ImageSize = new Size(48, 48) } };
        var meterList = AppConfig.Instance.Config.SuppertMeters.Select(meter => new IconMeterInformation(meter)).ToList();
        foreach (IconMeterInformation meter in meterList) {
            meters.LargeImageList.Images.Add(meter.Icon);
            // The image index is Items.Count before this add, which matches the icon just added
            // because both lists grow together: the third meter gets icon 2 and item 2.
            meters.Items.Add(new ListViewItem(meter.Name, meters.Items.Count) { Tag = meter });
        }
        meters.SelectedIndexChanged += (sender, e) => {
            // Moving the selection raises this event once with nothing selected; the count check
            // skips that case, so CurrentSelectMeter keeps its last meter.
            if (meters.SelectedItems.Count > 0) viewModel.CurrentSelectMeter = (MeterInformation)meters.SelectedItems[0].Tag;
        };
        if (meters.Items.Count > 0) meters.Items[0].Selected = true;
        MeterList = meters;

        var steps = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
        // The four labels follow the DownLoadStep order, so label index i is the step value that
        // ShowStep compares against.
        _stepLabels = new[] { StringId.ConnectMeter, StringId.StartDownload, StringId.FinishedDownload, StringId.UploadDatas }
            .Select(text => new Label { Text = text, AutoSize = true, Margin = new Padding(12, 8, 12, 0) }).ToArray();
        steps.Controls.AddRange(_stepLabels);

        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44 };
        BackButton = AddButton(buttons, StringId.Back, viewModel.OnBack);
        NextButton = AddButton(buttons, StringId.Next, viewModel.OnNext);
        DownloadButton = AddButton(buttons, StringId.Download, viewModel.OnDownload);
        UploadButton = AddButton(buttons, StringId.Upload, viewModel.OnUpload);

        GridView = new GridView();
        var grid = new GridControl { Dock = DockStyle.Fill };
        grid.MainView = GridView;
        // nameof ties each column's field name to a Record property, so a rename is caught at
        // compile time.
        GridView.AddVisibleColumn(nameof(Record.ID), StringId.ID);
        GridView.AddVisibleColumn(nameof(Record.Value), StringId.Value);
        GridView.AddVisibleColumn(nameof(Record.Time), StringId.Time);
        GridView.AddVisibleColumn(nameof(Record.Period), StringId.Period);
        GridView.AddVisibleColumn(nameof(Record.Unit), StringId.Unit);
        GridView.AddVisibleColumn(nameof(Record.TestType), StringId.TestType);
        GridView.AddVisibleColumn(nameof(Record.Control), StringId.Control);
        grid.DataSource = viewModel.GridControlDataSource;

        var dataTools = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
        GlucoseUnitEdit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        GlucoseUnitEdit.Items.AddRange(new object[] { StringId.MgDl, StringId.MmolL });
        // The current unit is shown before the change handler is attached, so this setup step
        // neither writes back nor rebuilds the table.
        GlucoseUnitEdit.SelectedItem = viewModel.SelectedGlucoseUnit;
        GlucoseUnitEdit.SelectedIndexChanged += (sender, e) => {
            viewModel.SelectedGlucoseUnit = (string)GlucoseUnitEdit.SelectedItem;
            viewModel.updateTableData();
        };
        dataTools.Controls.Add(new Label { Text = StringId.Datas, AutoSize = true, Margin = new Padding(3, 8, 24, 0) });
        dataTools.Controls.Add(new Label { Text = StringId.UnitSettings + " - " + StringId.GlucoseUnit, AutoSize = true, Margin = new Padding(3, 8, 3, 0) });
        dataTools.Controls.Add(GlucoseUnitEdit);
        ExportButton = AddButton(dataTools, StringId.Export, () => viewModel.OnExportDatas(GridView));
        _datasArea.Controls.Add(grid);
        _datasArea.Controls.Add(dataTools);

        var guide = new Panel { Dock = DockStyle.Fill };
        guide.Controls.Add(_guideImage);
        guide.Controls.Add(new Label { Text = StringId.Guide, Dock = DockStyle.Top, Height = 24 });
        // WinForms docks the last-added control first, so the buttons take the bottom edge, the
        // data area sits above them, the steps take the top, the meters the left, and the guide
        // fills what remains.
        Controls.Add(guide);
        Controls.Add(meters);
        Controls.Add(steps);
        Controls.Add(_datasArea);
        Controls.Add(buttons);

        // The triggers repaint on later StepIndex and ImageIndex changes; the two direct calls
        // paint the values that are already set.
        fluentAPI.SetTrigger(x => x.StepIndex, ShowStep);
        fluentAPI.SetTrigger(x => x.ImageIndex, ShowGuideImage);
        ShowStep(viewModel.StepIndex);
        ShowGuideImage(viewModel.ImageIndex);
        viewModel.SetupAutoSwitchImage();
    }

    public ModuleStepProgressBarViewModel ViewModel => fluentAPI.ViewModel;
    public ListView MeterList { get; }
    public WindowsUIButton BackButton { get; }
    public WindowsUIButton NextButton { get; }
    public WindowsUIButton DownloadButton { get; }
    public WindowsUIButton UploadButton { get; }
    public WindowsUIButton ExportButton { get; }
    public GridView GridView { get; }
    public ComboBox GlucoseUnitEdit { get; }

    private static WindowsUIButton AddButton(Control parent, string caption, Action onClick) {
        var button = new WindowsUIButton { Caption = caption, AutoSize = true, Height = 32 };
        ObservableUtil.BindThrottleClick(button, onClick);
        parent.Controls.Add(button);
        return button;
    }

    /// <summary>Marks the current step and sets each control from the view model's flags.</summary>
    private void ShowStep(int stepIndex) {
        // Only stepIndex picks the highlighted label: for step 2 the third label turns bold steel
        // blue and the others regular gray, while a value outside 0 to 3 leaves all four gray.
        for (int i = 0; i < _stepLabels.Length; i++) {
            _stepLabels[i].Font = new Font(Font, i == stepIndex ? FontStyle.Bold : FontStyle.Regular);
            _stepLabels[i].ForeColor = i == stepIndex ? Color.SteelBlue : Color.Gray;
        }
        ModuleStepProgressBarViewModel viewModel = fluentAPI.ViewModel;
        // These states come from the view model's flags as they stand when StepIndex fires, not
        // from stepIndex.
        BackButton.Enabled = viewModel.EnableBack;
        NextButton.Enabled = viewModel.EnableNext;
        DownloadButton.Enabled = viewModel.EnableDownload;
        UploadButton.Enabled = viewModel.EnableUpload;
        ExportButton.Enabled = viewModel.EnableExportDatas;
        _datasArea.Visible = viewModel.ExpandDatasArea;
    }

    private void ShowGuideImage(int imageIndex) {
        // An ImageIndex of 1 looks for Guide1.png at the path BuildResourcePath gives, and if that
        // file is absent the box is left empty.
        string path = AppConfig.Instance.BuildResourcePath("Guide" + imageIndex + ".png");
        // Image.FromFile keeps its file open until the image is disposed, so the previous picture
        // is released before the next is loaded.
        _guideImage.Image?.Dispose();
        _guideImage.Image = File.Exists(path) ? Image.FromFile(path) : null;
    }

    protected override void Dispose(bool disposing) {
        // MainView.ShowModule disposes the previous module, so switching modules ends here and
        // disposes this module's view model as well.
        if (disposing) fluentAPI.ViewModel.Dispose();
        base.Dispose(disposing);
    }
}
