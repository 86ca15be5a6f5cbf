using System.Windows.Forms;
using DevExpress.Utils.MVVM;

namespace ZalbeDex.UploadMeterData.Views
{
    /// <summary>
    /// Base of the modules the main window shows; holds the module's MVVM context.
    /// </summary>
    public class TutorialControl : UserControl
    {
        protected readonly MVVMContext mvvmContext;

        public TutorialControl()
        {
            mvvmContext = new MVVMContext { ContainerControl = this };
        }
    }
}
