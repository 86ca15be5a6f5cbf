/*
 * A persistent XPO record that ties a tooth number to a Patient.
 */
using DevExpress.Xpo;

namespace ZalbeDex.UploadMeterData.Model
{
    public class MissingTooth : XPObject
    {
        public MissingTooth(Session session) : base(session) { }

        Patient patientCore;
        [Association]
        public Patient Patient
        {
            get { return patientCore; }
            // SetPropertyValue stores the value and raises change notification for XPO, which
            // assigning the field directly would skip.
            set { SetPropertyValue(nameof(Patient), ref patientCore, value); }
        }

        int numberCore;
        public int Number
        {
            get { return numberCore; }
            set { SetPropertyValue(nameof(Number), ref numberCore, value); }
        }
    }
}
