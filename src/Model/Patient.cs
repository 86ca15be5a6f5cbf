/*
 * An XPO-persisted patient whose MissingTeeth collection, fetched through GetCollection, is one
 * end of an unnamed association.
 */
using DevExpress.Xpo;

namespace ZalbeDex.UploadMeterData.Model
{
    public class Patient : XPObject
    {
        public Patient(Session session) : base(session)
        {
        }

        [Association]
        public XPCollection<MissingTooth> MissingTeeth
        {
            get { return GetCollection<MissingTooth>(nameof(MissingTeeth)); }
        }
    }
}
