namespace ZalbeDex.UploadMeterData.Model
{
	/// <summary>
	/// Filled from configuration with no defaults or range checks here, so a zero timeout or batch
	/// size passes through unchanged.
	/// </summary>
	public class ServerConfig
	{
        /// <summary>
        /// 与服务器通讯响应时间（秒）
        /// </summary>
		public int NetAccessTimeout { get; set; }
        /// <summary>
        /// 与服务器身份验证地址
        /// </summary>
        public string AuthUrl { get; set; }
        /// <summary>
        /// 与服务器进行数据交换地址
        /// </summary>
        public string DataUrl { get; set; }
        /// <summary>
        /// 向服务端上传数据的单批次个数
        /// </summary>
        public int BatchUploadCount { get; set; }
    }
}
