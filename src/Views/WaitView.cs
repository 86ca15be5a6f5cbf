/*
 * Shows WaitViewModel's Caption as a centred heading with its Description below it, bound in
 * OnLoad through the control's own MVVMContext, since WaitView derives from UserControl and not
 * from TutorialControl.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using ZalbeDex.UploadMeterData.ViewModels.Mudule;

namespace ZalbeDex.UploadMeterData.Views;

/// <summary>
/// The wait flyout: the caption and description of WaitViewModel, following its updates.
/// </summary>
public class WaitView : UserControl {
    private readonly MVVMContext _mvvmContext;
    private readonly Label _captionLabel = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
    private readonly Label _descriptionLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.TopCenter };

    public WaitView() {
        Size = new System.Drawing.Size(420, 120);
        _mvvmContext = new MVVMContext { ContainerControl = this, ViewModelType = typeof(WaitViewModel) };
        // The Fill label is added before the Top one because WinForms docks the last-added control
        // first, so the caption takes its 40 pixels and the description fills the rest.
        Controls.Add(_descriptionLabel);
        Controls.Add(_captionLabel);
    }

    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);
        var fluent = _mvvmContext.OfType<WaitViewModel>();
        fluent.SetBinding(_captionLabel, c => c.Text, x => x.Caption);
        fluent.SetBinding(_descriptionLabel, c => c.Text, x => x.Description);
    }
}
