namespace ZalbeDex.UploadMeterData.Model
{
    /// <summary>
    /// 设备通讯配置
    /// </summary>
	public class TransmissionConfig
	{
		/// <summary>
		/// 获取数据请求超过时间（秒）
		/// </summary>
		public int ResponseTimeout { get; set; }
        /// <summary>
        /// 获取记录数据请求超过时间（秒）
        /// </summary>
        public int RecordsResponseTimeout { get; set; }
        /// <summary>
        /// 设备发送指令过程中的动作执行延时（毫秒：越小越快，但成功率也会越低，谨慎进行）
        /// </summary>
        public int ActionDelay { get; set; }
    }
}
