/*
 * Exports a grid to an .xlsx file the user picks. Column widths are fitted first, then a save
 * dialog opens with a suggested name. Cancelling returns false; any failure is logged and rethrown
 * to the caller.
 */
using DevExpress.XtraGrid.Views.Grid;
using log4net;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Util.Time;
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalbeDex.UploadMeterData.Util.File
{
    public class FileUtil {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FileUtil));
        public static bool ExportXlsx(GridView gridView) {
            try {
                gridView.BestFitColumns();
                // The suggested name is the application name, an underscore, and the current UTC
                // time as a culture-formatted string with '-', ':' and spaces removed.
                string path = ShowSaveFileDialog("Excel Files (*.xlsx)|*.xlsx", StringId.ApplicationName + "_"
                        + TimeUtil.ConvertCurrentCultureString(TimeUtil.GetNowFormatUtc()).Replace("-", "").Replace(":", "")
                                    .Replace(" ", ""));
                if (string.IsNullOrEmpty(path)) {
                    return false;
                }
                gridView.ExportToXlsx(path);
                LogUtil.Info(_logger, "数据导出成功: " + path);
                return true;
            } catch (Exception ex) {
                LogUtil.Error(_logger, ex, "数据导出失败");
                throw;
            }

        }
        public static string ShowSaveFileDialog(string filter, string fileName) {
            using SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = filter;
            dialog.FileName = fileName;
            // Any result other than OK, including Cancel, gives an empty string, which ExportXlsx
            // treats as "do not export". Like other Windows Forms dialogs, this must run on an STA
            // thread.
            if (dialog.ShowDialog() != DialogResult.OK) {
                return string.Empty;
            }
            return dialog.FileName;
        }
    }
}
