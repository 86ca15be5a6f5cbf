/*
 * A caption and description shown while waiting.
 */
namespace ZalbeDex.UploadMeterData.Model
{
    /// <summary>
    /// 等待动画显示的信息，如："正在获取序列号", "请通过文件菜单修改案例编号"
    /// </summary>
    public class WaitInformation
    {
        /// <summary>
        /// Both shorter constructors chain to the two-argument one, so any missing part starts as
        /// an empty string, not null.
        /// </summary>
        public WaitInformation() : this("", "")
        {
        }

        public WaitInformation(string caption) : this(caption, "")
        {
        }

        public WaitInformation(string caption, string description)
        {
            this.Caption = caption;
            this.Description = description;
        }

        public string Caption { get; set; }

        public string Description { get; set; }
    }
}
