/*
 * A plain pair of settable strings: a code and its value.
 */
namespace ZalbeDex.UploadMeterData.Model
{
	public class CodeValue
	{
		public CodeValue ()
		{
		}

		public string Code { get; set;}

		public string Value { get; set; }

    }
}
