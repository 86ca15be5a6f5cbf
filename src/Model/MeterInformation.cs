namespace ZalbeDex.UploadMeterData.Model
{
	public class MeterInformation
	{
		public MeterInformation ()
		{
		}

        // 血糖仪的信息： code	protocol  manufacturer  product name lo hi sublo subhi  fileNamePrefix desc
		public string Code { get; set; }
        public string Name { get; set; }        // product name
        public string NameMatch { get; set; }   // 匹配名称，由读取历史数据协议决定，若为空，则读取历史方法无法使用
		public string Protocol { get; set; }  // e.g. A
		public string Description { get; set; }
		public string IconPath { get; set; }
        public int HI { get; set; }  // high	100
        public int LO { get; set; }  // low	20
        public int SubHI { get; set; }  // 	subhigh
        public int SubLO { get; set; }  // sublow

        public bool HasScale  // 刻度， 是否有阈值报警功能，也即：单位是否为 mg/dL
		{
			// Only HI decides this, so a meter with LO 20 and HI 0 still reports no scale.
			get { return HI != 0; }
		}

		public bool HasSubScale  // 小刻度,无用，一直为 0
		{
            // Only SubHI counts. subLo and subHi default to 0, so meters built without them report
            // no sub scale.
            get { return SubHI != 0; }
        }
        /// <summary>
        /// meterInformation 
        /// </summary>
        /// <param name="description">csv中只有name，而在其他地方使用时，有时叫description，所以加上此属性</param>
        public MeterInformation(string code, string protocol, string name, string nameMatch,
            string description, string iconPath, int lo, int hi, int subLo = 0, int subHi = 0)
		{
			// Values are stored as given. Nothing checks that lo is below hi or that the strings
			// are non-null.
			this.Code = code;
			this.Protocol = protocol;
			this.Name = name;
			this.NameMatch = nameMatch;
			this.Description = description;
			this.IconPath = iconPath;
			this.LO = lo;
			this.HI = hi;
			this.SubLO = subLo;
			this.SubHI = subHi;
		}
		 
	}
}
