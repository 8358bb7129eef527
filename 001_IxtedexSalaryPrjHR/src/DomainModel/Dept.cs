/*
 * Department entity with an integer ID, a code and a name; its members are virtual, as NHibernate
 * needs for lazy-loading proxies.
 */
namespace Ixtedex.SalaryPrj.HR.DomainModel
{
	/// <summary>
	/// Dept Class
	/// </summary>
	public class Dept
	{
        private int _id;
        private string _code;
        private string _name;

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

		public Dept()
		{
            // A new Dept reads ID -1 and empty strings, not 0 and null, until values are set;
            // Employee.DeptID reports the same -1 when it has no Dept.
            _id = -1;
            _code = string.Empty;
            _name = string.Empty;
		}
	}
}
