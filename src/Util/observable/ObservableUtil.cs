/*
 * Rx helpers for the WinForms UI. Action subscribes on the default scheduler and posts each value
 * or error to the main window's thread, running onCompleted first. ActionDisposable also disposes
 * the subscription from inside that callback. BindThrottleClick turns click bursts into one
 * throttled call on the caller's synchronization context.
 */
using DevExpress.XtraBars.Docking2010;
using log4net;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Util.File;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows.Forms;
using ZalbeDex.UploadMeterData.Views;

namespace ZalbeDex.UploadMeterData.Util.observable {
    public static class ObservableUtil {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ObservableUtil));
        public static IDisposable Action<T>(IObservable<T> observable, Action<T> onSuccess) {
            return Action(
                observable,
                onSuccess,
                (Exception error) => { },
                () => { }
                );
        }
        /// <summary>
        /// Subscribes on the default scheduler and runs the callbacks on the main window.
        /// </summary>
        /// <returns>The subscription.</returns>
        /// <param name="observable">Observable.</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onError">On error.</param>
        /// <param name="onCompleted">在 onSuccess onError 之前执行.</param>
        public static IDisposable Action<T>(IObservable<T> observable, Action<T> onSuccess, Action<Exception> onError, Action onCompleted) {
            LogUtil.Info(_logger, "Action Start");
            // Subscription side effects run on the default scheduler, so the work starts off the
            // UI thread. A source that completes without emitting runs none of the callbacks,
            // because the source's own completion handler is empty.
            return observable.SubscribeOn(Scheduler.Default).Subscribe((T result) => {
                LogUtil.Info(_logger, "Action Completed");
                // BeginInvoke queues the callbacks on the main window's UI thread and does not
                // wait. onCompleted runs once for each emitted value, each time before onSuccess.
                ViewManager.Instance.MainWindow.BeginInvoke(new Action(() => {
                    onCompleted();
                    onSuccess(result);
                }));

            }, (Exception error) => {
                LogUtil.Info(_logger, "Action Completed");
                LogUtil.Error(_logger, error);
                ViewManager.Instance.MainWindow.BeginInvoke(new Action(() => {
                    onCompleted();
                    onError(error);
                }));
            }, () => {
            });
        }
        /// <summary>
        /// Actions the disposable.
        /// </summary>
        /// <param name="observable">Observable.</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onError">On error.</param>
        /// <param name="onCompleted">在 onSuccess 或 onError 之前执行, 随后释放订阅.</param>
        public static void ActionDisposable<T>(this IObservable<T> observable, Action<T> onSuccess, Action<Exception> onError, Action onCompleted) {
            IDisposable disposable = null;
            // The subscription is disposed from the UI-thread callback after the first value or
            // error. Values already queued by then are still delivered. The null-conditional call
            // covers a callback that runs before Action has returned and the variable is set.
            disposable = Action(observable, onSuccess, onError, () => {
                onCompleted();
                disposable?.Dispose();
            });
        }
        /// <summary>
        /// Actions the disposable.
        /// </summary>
        /// <param name="observable">Observable.</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onCompleted">在 onSuccess 或 onError 之前执行, 随后释放订阅.</param>
        public static void ActionDisposable<T>(IObservable<T> observable, Action<T> onSuccess, Action onCompleted) {
            ActionDisposable(observable, onSuccess, (Exception error) => { }, onCompleted);
        }
        public static void ActionDisposable<T>(IObservable<T> observable, Action<T> onSuccess) {
            ActionDisposable(
                observable,
                onSuccess,
                (Exception error) => { },
                () => { }
                );
        }

        public static void BindThrottleClick(WindowsUIButton button, Action onClick) {
            // Throttle passes on a click only after no further click for ThrottleClickDelay
            // milliseconds, so a burst yields one onClick. ObserveOn uses the context captured at
            // bind time, so binding must happen on the UI thread. The subscription is never
            // disposed and lasts as long as the control.
            Observable.FromEventPattern(h => button.Click += h, h => button.Click -= h)
                            .Throttle(TimeSpan.FromMilliseconds(AppConfig.Instance.ThrottleClickDelay))
                            .ObserveOn(SynchronizationContext.Current)
                            .Subscribe(_ => {
                                onClick();
                            });
        }
        public static void BindThrottleClick(Control control, Action onClick) {
            Observable.FromEventPattern(h => control.Click += h, h => control.Click -= h)
                            .Throttle(TimeSpan.FromMilliseconds(AppConfig.Instance.ThrottleClickDelay))
                            .ObserveOn(SynchronizationContext.Current)
                            .Subscribe(_ => {
                                onClick();
                            });
        }
    }
}
