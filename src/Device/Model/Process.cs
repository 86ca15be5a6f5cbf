/*
 * Tracks transfer progress as Current out of Total, along with the newest item. Completed is true
 * when the two are equal, including when both are 0.
 */
namespace ZalbeDex.UploadMeterData.Device.Model
{
    public class Process<T>
    {

        public Process()
        {

        }
        public int Total { get; set; }
        public int Current { get; set; }

        public T NewData { get; set; }

        public bool Completed
        {
            get { return Total == Current; }
        }

        public override string ToString()
        {
            // Formats the percentage with one decimal place; for example, Current 3 of Total 4
            // gives 75.0%.
            return string.Format("{0:F1}%", (Current / (double)Total) * 100);
        }

    }
}
