/*
 * Builds a regex rule that passes only when the text length lies within an inclusive range.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using ZalbeDex.UploadMeterData.Util.Validation;
using System;
using System.Linq;
using System.Text;

namespace ZalbeDex.UploadMeterData.Util.Validation
{
    public class LengthRegexValidation : RegexValidation
    {
        public LengthRegexValidation(int min, int max)
        {
            StringBuilder validator = new StringBuilder();
            // For min 6 and max 20 this gives "^.{6,20}$"; the dot doesn't match a newline, so
            // multi-line text fails.
            validator.Append("^.{");
            validator.Append(String.Format("{0},{1}", min, max));
            validator.Append("}$");

            this.ValidationParam = new ValidationParam[]
            {
                new ValidationParam(){Regex = validator.ToString(), ErrorText = String.Format("{0} {1}~{2}",StringId.LengthErrorTemplate,min,max) },
            };
        }
    }
}
