/*
 * Base class for view models that drive a busy overlay and a message line. Callers may be on
 * background threads, so the overlay flag and the messages are set through BeginInvoke on the main
 * window. The overlay text goes to a shared WaitViewModel, which queues its own updates to the UI
 * thread.
 */
using DevExpress.Mvvm;
using log4net;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.View;
using ZalbeDex.UploadMeterData.Views;
using ZalbeDex.UploadMeterData.ViewModels.Mudule;
using System;
using System.Reactive.Linq;

namespace ZalbeDex.UploadMeterData.ViewModels.Base
{
    public class ControlViewModeBase : ViewModelBase
    {
        public IMessageBoxService MessageBoxService => this.GetService<IMessageBoxService>();


        #region 消息通知及等待数据处理
        /**
        * 是否显示加载
        */
        private bool _showWait = false;

        public bool ShowWait
        {
            get { return this._showWait; }
            protected set
            {
                this._showWait = value;
                RaisePropertyChanged(() => this.ShowWait);
            }
        }
         

        /// <summary>
        /// One backing field serves both Tip and Error, so reading either returns the last message
        /// set through either; only the raised property name differs.
        /// </summary>
        private string _message;
        /**
         * 显示提示消息
         */
        public string Tip
        {
            get { return this._message; }

            protected set {
                this._message = value;
                RaisePropertyChanged(() => this.Tip);
            }
        }

        /**
         * 显示错误消息
         */
        public string Error
        {
            get { return this._message; }

            protected set
            {
                this._message = value;
                RaisePropertyChanged(() => this.Error);
            }
        }


        /// <summary>
        /// Must be assigned before any wait method runs, since ShowWaitLoading calls it directly.
        /// </summary>
        public WaitViewModel WaitLoadingViewModel { get; set; }


        /**
         * 等待，显示动态加载
         */
        public void ShowWaitLoading(WaitInformation wait)
        {
            // The field changes only when the queued BeginInvoke runs, so calls made before then
            // each queue another set to true.
            if(!this._showWait)
                this.SetShowWait(true);
            WaitLoadingViewModel.PostUpdate(wait);
        }

        private void SetShowWait(bool showWait)
        {
            // BeginInvoke returns at once; the property change is raised later on the main
            // window's UI thread.
            ViewManager.Instance.MainWindow.BeginInvoke((Action)delegate ()
            {
                this.ShowWait = showWait;
            });
        }

        /**
        * 显示加载数据
        */
        public void Loading()
        {
            this.ShowWaitLoading(new WaitInformation());
        }

        /**
         * 等待
         */
        public void Waiting()
        {
            this.ShowWaitLoading(new WaitInformation(StringId.PleaseWait, ""));
        }


        public void CloseWaitLoading()
        {
            this.SetShowWait(false);
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        /// <param name="message">消息信息</param>
        /// <param name="error">是否错误信息的提示</param>
        public void SetMessage(string message, bool error = true) {
            // Error is the default, so SetMessage(text) shows an error; pass false to show an
            // informational tip.
            ViewManager.Instance.MainWindow.BeginInvoke((Action)delegate ()
            {
                if (error)
                {
                    this.Error = message;
                }
                else
                {
                    this.Tip = message;
                }
            });
        }

        #endregion
    }

}
