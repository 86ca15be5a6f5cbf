/*
 * Lazily creates a single shared holder for the main window control, using double-checked locking.
 */
using System.Windows.Forms;

namespace ZalbeDex.UploadMeterData.Views
{
    public sealed class ViewManager
    {
        /// <summary>
        /// volatile keeps the unlocked first check from seeing a half-built instance.
        /// </summary>
        private static volatile ViewManager _instance;


        private static readonly object syncLock = new object();

        public Control MainWindow { get; private set; }


        /// <summary>
        /// Not locked; the control from the last call is the one kept.
        /// </summary>
        public void SetMainWindow(Control mainForm)
        {
            this.MainWindow = mainForm;
        }

        private ViewManager()
        {
        }

        public static ViewManager Instance
        {
            get
            {
                if (ViewManager._instance == null)
                {
                    lock (ViewManager.syncLock)
                    {
                        if (ViewManager._instance == null)
                        {
                            ViewManager._instance = new ViewManager();
                        }
                    }
                }
                return ViewManager._instance;
            }
        }
    }
}
