/*
 * One meter record, held as display strings with a numeric ID.
 */
namespace ZalbeDex.UploadMeterData.Model
{
	public class Record
	{
		public Record ()
		{

		}

		/// <summary>
		/// TestType defaults to the glucose label and Control to an empty string, so a call with
		/// five arguments gives a glucose record with no control marker.
		/// </summary>
		public Record (int id,
			string value,
			string time,
            string period,
            string unit,
            string testType="血糖",
            string control="")
		{
			this.ID = id;
			this.Value = value;
            this.Time = time;
			this.Period = period;
            this.Unit = unit;
            this.TestType = testType;
			this.Control = control;
        }




        public int ID { get; set; }  // from 1 to ...   
        /// <summary>
        /// Value and Time stay as text; nothing here parses or checks them.
        /// </summary>
        public string Value { get; set; }  // like "1.5"
        public string Time { get; set; }  // like "2018-08-12 12:15"
		public string Period { get; set; }  // like "早餐后"
		public string Unit { get; set; }   // like "mg/dL"
        public string TestType { get; set; }   // like "血糖"
        public string Control { get; set; }  // 是否是质控数据

        

	}
}
