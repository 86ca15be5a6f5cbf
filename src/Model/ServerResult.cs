using System;
namespace ZalbeDex.UploadMeterData.Model
{
    /// <summary>
    /// 返回服务器结果
    /// </summary>
    class ServerResult
    {
        /// <summary>
        /// 与服务器交互过程是否出现问题
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public Exception Error { get; set; }
    }
}
