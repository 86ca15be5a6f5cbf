using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Brokers;

namespace ZalbeDex.UploadMeterData.View
{
    /// <summary>
    /// Keeps the records a transfer parses, in the order they arrive.
    /// </summary>
    public class FormGluModelView : IGluTestResultModeView
    {
        public List<IGluTestResultModel> Models { get; } = new List<IGluTestResultModel>();

        public void AddModel(IGluTestResultModel model)
        {
            Models.Add(model);
        }
    }
}
