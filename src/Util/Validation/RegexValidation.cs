/*
 * Checks a control's value against an ordered list of regex rules and reports the message of the
 * first rule that fails.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using log4net;
using ZalbeDex.UploadMeterData.Util.File;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZalbeDex.UploadMeterData.Util.Validation
{
    public class RegexValidation : ValidationRule
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(RegexValidation));

        public ValidationParam[] ValidationParam { get; set; }

        public override bool Validate(Control control, object value)
        {
            // Null and empty values are both tested as "", so any pattern that needs at least one
            // character rejects an empty field.
            string stringValue = (value != null) ? value.ToString() : null;
            if (string.IsNullOrEmpty(stringValue)) stringValue = "";

            // Rules run in array order and the loop stops at the first miss, so the rule whose
            // message should win goes first; an empty array passes everything.
            for (int i = 0; i < ValidationParam.Length; i++)
            {
                var validation = ValidationParam[i];


                // Only the rule and its outcome are logged, not the value, which may be a password.
                LogUtil.Debug(_logger, validation.Regex, Regex.IsMatch(stringValue, validation.Regex).ToString());
                if (!Regex.IsMatch(stringValue, validation.Regex))
                {
                    this.ErrorText = validation.ErrorText;
                    return false;
                }
            }
            return true;

        }
    }


    public class ValidationParam
    {
        public String Regex { get; set; }
        public String ErrorText { get; set; }

    }
}
