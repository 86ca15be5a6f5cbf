/*
 * An XPO-persisted appointment whose Doctor is one end of an association, written through
 * SetPropertyValue so its session sees the change.
 */
using DevExpress.Xpo;

namespace ZalbeDex.UploadMeterData.Model
{
    public class Appointment : XPObject
    {
        public Appointment(Session session) : base(session)
        {
        }

        Doctor doctorCore;
        [Association]
        public Doctor Doctor
        {
            get { return doctorCore; }
            set { SetPropertyValue(nameof(Doctor), ref doctorCore, value); }
        }
    }
}
