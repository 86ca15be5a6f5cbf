/*
 * Base for views bound to a ControlViewModeBase view model. Init wires the view model's ShowWait,
 * Tip and Error properties to a wait flyout and to message boxes, so the view model drives these
 * dialogs by setting the properties.
 */
using ZalbeDex.UploadMeterData.ViewModels.Mudule;
using DevExpress.Utils;
using ZalbeDex.UploadMeterData.ViewModels.Base;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace ZalbeDex.UploadMeterData.Views.Mudule;
public abstract class TutorialControlBase<T> : TutorialControl where  T : ControlViewModeBase {
    protected MVVMContextFluentAPI<T> fluentAPI;
    /// <summary>
    /// Every trigger here reads fluentAPI.ViewModel, so fluentAPI must be assigned before Init is
    /// called.
    /// </summary>
    protected void Init() {
        fluentAPI.ViewModel.WaitLoadingViewModel = ViewModelSource.Create(() => new WaitViewModel());
        fluentAPI.SetTrigger(x => x.ShowWait, showWait => {
            // True opens WaitView through the "Flyout" document manager service with the wait view
            // model as content. False closes that document through its DocumentOwner.
            if(showWait) MVVMContext.GetService<IDocumentManagerService>(fluentAPI.ViewModel.WaitLoadingViewModel, "Flyout").CreateDocument("WaitView", fluentAPI.ViewModel.WaitLoadingViewModel).Show();
            else fluentAPI.ViewModel.WaitLoadingViewModel.DocumentOwner.Close(fluentAPI.ViewModel.WaitLoadingViewModel, true);
        });
        // Tip and Error differ only in caption and icon. Both show an OK-only box.
        fluentAPI.SetTrigger(x => x.Tip, tip => fluentAPI.ViewModel.MessageBoxService.ShowMessage(tip, StringId.Tip, MessageButton.OK, MessageIcon.Information));
        fluentAPI.SetTrigger(x => x.Error, error => fluentAPI.ViewModel.MessageBoxService.ShowMessage(error, StringId.Error, MessageButton.OK, MessageIcon.Error));
    }

    private IMessageBoxService MessageBoxService => this.GetService<IMessageBoxService>();
}
