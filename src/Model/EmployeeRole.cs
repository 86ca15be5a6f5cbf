/*
 * A security role persisted with XPO that links to Employee objects through a named association
 * and hands them to the permission policy as its users.
 */
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;

namespace ZalbeDex.UploadMeterData.Model
{
    [ImageName("BO_Role")]
    public class EmployeeRole : PermissionPolicyRoleBase, IPermissionPolicyRoleWithUsers
    {
        public EmployeeRole(Session session)
            : base(session)
        {
        }


        [Association("Employees-EmployeeRoles")]
        public XPCollection<Employee> Employees
        {
            get { return GetCollection<Employee>(nameof(Employees)); }
        }
        /// <summary>
        /// This explicit interface member filters Employees with OfType, so only employees that
        /// implement IPermissionPolicyUser are yielded and the rest are skipped.
        /// </summary>
        System.Collections.Generic.IEnumerable<IPermissionPolicyUser> IPermissionPolicyRoleWithUsers.Users
        {
            get { return Employees.OfType<IPermissionPolicyUser>(); }
        }
    }
}
