/*
 * Persistent entity for a role within one Application, holding an ID, name and description.
 * Members are virtual for NHibernate proxies, ToString returns the name, and equality and hashing
 * use the ID only.
 */
using System;

namespace Ixtedex.SalaryPrj.Security.DomainModel
{
    [Serializable]
    public class Role
    {
        int                     _id;
        string                  _name;
        string                  _description;
        Application             _application;

        /// <summary>
        /// The unique row Id of a role model
        /// </summary>
        public virtual int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public virtual Application Application
        {
            get { return _application; }
            set { _application = value; }
        }

        public Role()
        {
            _id = -1;
            // A new role starts with an unsaved ID of -1 and an empty name rather than null, so
            // ToString on it does not return null.
            _name = "";
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object obj)
        {
            Role role = obj as Role;

            // Name and application are ignored: two roles with the same ID are equal, and any two
            // unsaved roles at -1 are equal as well.
            if (role == null || role.ID != _id)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashing the ID keeps equal roles together; changing the ID after adding the role to a
        /// hashed collection leaves it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
    }
}
