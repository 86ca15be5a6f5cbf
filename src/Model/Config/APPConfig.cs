using System.Collections.Generic;


namespace ZalbeDex.UploadMeterData.Model.Config
{
	/// <summary>
	/// Units differ across settings. ThrottleClickDelay and the timeouts are in seconds, while
	/// TransmissionConfig.ActionDelay is in milliseconds.
	/// </summary>
	public class APPConfig
	{
		/// <summary>
		/// touch事件防抖动时间（秒）
		/// </summary>
		public int ThrottleClickDelay { get; set;}
        /// <summary>
        /// 不链接设备来模拟读取设备数据 用于测试
        /// </summary>
		public bool Simulate { get; set; }
        /// <summary>
        /// 调试模式 用于调试应用
        /// </summary>
		public bool Debug { get; set; }
        /// <summary>
        /// 支持设备
        /// </summary>
		public List<MeterInformation> SuppertMeters { get; set; }
        /// <summary>
        /// 服务器
        /// </summary>
		public ServerConfig ServerConfig { get; set; }

        /// <summary>
        /// 其余配置
        /// </summary>
		public TransmissionConfig TransmissionConfig { get; set;}
    }
}
