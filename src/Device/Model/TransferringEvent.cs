/*
 * Lets transfer code report progress, completion and errors through three events, each raised only
 * when it has a subscriber. Completion and progress both travel in ProcessNewObjectEventArgs,
 * carrying either the result model list or the Process object, with the other two arguments null.
 * Errors travel in ErrorEventArgs.
 */
using DevExpress.ExpressApp.SystemModule;
using ZalbeDex.UploadMeterData.Brokers;
using System;
using System.Collections.Generic;
using System.IO;
using static ZalbeDex.UploadMeterData.Device.Model.TransferringEvent;

namespace ZalbeDex.UploadMeterData.Device.Model
{
    public class TransferringEvent
    {
        public delegate void ProcessHandler(object sender, ProcessNewObjectEventArgs e);
        public delegate void CompletedEventHandler(object sender, ProcessNewObjectEventArgs e);
        public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
        public event CompletedEventHandler TransferringCompletedEventHandler;
        public event ErrorEventHandler TransferringErrorEventHandler;
        public event ProcessHandler TransferringProcessHandler;


        public void OnCompleted(List<IGluTestResultModel> models)
        {
            TransferringCompletedEventHandler?.Invoke(this, new ProcessNewObjectEventArgs(models, null, null));
        }

        public void OnError(Exception e)
        {
            TransferringErrorEventHandler?.Invoke(this, new ErrorEventArgs(e));
        }

        public void OnProcess<T>(Process<T> process)
        {
            TransferringProcessHandler?.Invoke(this, new ProcessNewObjectEventArgs(process, null, null));
        }
    }
}
