/*
 * A persistent XPO employee subtype that adds a collection of Appointment objects linked through
 * an association.
 */
using DevExpress.Xpo;


namespace ZalbeDex.UploadMeterData.Model
{
    public class Doctor : Employee
    {

        public Doctor(Session session): base(session)
        {
        }


        [Association]
        public XPCollection<Appointment> AppointmentCollection
        {
            get { return GetCollection<Appointment>(nameof(AppointmentCollection)); }
        }
    }
}
