/*
 * An XPO-persisted employee whose EmployeeRoles collection, fetched through GetCollection, is one
 * end of the Employees-EmployeeRoles association.
 */
using DevExpress.Xpo;

namespace ZalbeDex.UploadMeterData.Model
{
    public class Employee : XPObject
    {
        public Employee(Session session) : base(session)
        {
        }

        [Association("Employees-EmployeeRoles")]
        public XPCollection<EmployeeRole> EmployeeRoles
        {
            get { return GetCollection<EmployeeRole>(nameof(EmployeeRoles)); }
        }
    }
}
