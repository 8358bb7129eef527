/*
 * Employee entity holding an ID, a code, a name and a reference to its Dept, plus read-only DeptID
 * and DeptName properties that flatten that reference. Every member is virtual so NHibernate can
 * proxy the class.
 */
namespace Ixtedex.SalaryPrj.HR.DomainModel
{
	/// <summary>
	/// Employee Class
	/// </summary>
	public class Employee
	{
        private int _id;
        private string _code;
        private string _name;

        private Dept _dept;

        public virtual int ID
        {
            set
            {
                _id = value;
            }
            get
            {
                return _id;
            }
        }

        public virtual string Code
        {
            set
            {
                _code = value;
            }
            get
            {
                return _code;
            }
        }

        public virtual string Name
        {
            set
            {
                _name = value;
            }
            get
            {
                return _name;
            }
        }

        public virtual Dept Dept 
        {
            get
            {
                return _dept;
            }
            set
            {
                _dept = value;
            }
        }

        /// <summary>
        /// Derived from the referenced Dept, with no backing field of its own; a missing Dept gives
        /// -1, the same value an unsaved Dept's ID starts at.
        /// </summary>
        public virtual int DeptID
        {
            get
            {
                if (_dept != null)
                {
                    return _dept.ID;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Falls back to an empty string when no Dept is set; a Dept whose Name was set to null
        /// still yields null.
        /// </summary>
        public virtual string DeptName
        {
            get
            {
                if (_dept != null)
                {
                    return _dept.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }


		public Employee()
		{
            // _dept stays null, so a new Employee reports DeptID -1 and an empty DeptName until a
            // Dept is assigned.
            _id = -1;
            _code = string.Empty;
            _name = string.Empty;
		}
	}
}
