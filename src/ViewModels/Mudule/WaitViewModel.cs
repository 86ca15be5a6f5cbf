/*
 * Holds the caption and description shown by the wait overlay. Callers on any thread use
 * PostUpdate, which queues Update onto the main window's UI thread. Update raises a change only
 * for values that differ from the stored ones.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Mvvm;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Views;

namespace ZalbeDex.UploadMeterData.ViewModels.Mudule
{
    public class WaitViewModel : ViewModelBase, IDocumentContent, ISupportParameter, IDisposable
    {
        public WaitViewModel()
        {
        }

        public string Caption { get; protected set; }
        public string Description { get; protected set; }


        public void PostUpdate(WaitInformation waitInformation)
        {
            ViewManager.Instance.MainWindow.BeginInvoke(new Action(() => Update(waitInformation)));
        }

        public void Update(WaitInformation waitInformation)
        {
            // Equals is called on the incoming values, so both must be non-null; the stored values
            // may be null, which compares as different, so the first update is applied.
            if (!waitInformation.Caption.Equals(Caption))
            {
                Caption = waitInformation.Caption;
                RaisePropertyChanged(() => Caption);
            }

            if (!waitInformation.Description.Equals(Description))
            {
                Description = waitInformation.Description;
                RaisePropertyChanged(() => Description);
            }
        }


        public object Parameter { get; set; }

        #region IDocumentContent

        IDocumentOwner IDocumentContent.DocumentOwner
        {
            get; set;
        }

        object IDocumentContent.Title
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Holds no resources; Dispose and the document hooks below do nothing.
        /// </summary>
        public void Dispose()
        {
        }

        void IDocumentContent.OnClose(System.ComponentModel.CancelEventArgs e)
        {
        }

        void IDocumentContent.OnDestroy()
        {

        }



        #endregion IDocumentContent
    }
}
