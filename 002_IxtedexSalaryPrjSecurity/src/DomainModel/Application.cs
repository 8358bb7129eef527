/*
 * Persistent entity for an application that roles and users belong to, with an ID, name and
 * description. Its members are virtual so NHibernate can proxy them, and equality and hashing use
 * the ID alone.
 */
using System;

namespace Ixtedex.SalaryPrj.Security.DomainModel
{
    [Serializable]
    public class Application
    {
        int     _id;
        string  _name;
        string  _description;

        /// <summary>
        /// The unique row Id of a application model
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

        public Application()
        {
            // -1 marks an object not yet saved; ApplicationService counts an ID above zero after
            // saving as success.
            _id = -1;
            _name = String.Empty;
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object obj)
        {
            Application app = obj as Application;

            // Only the ID is compared, so, unlike User, two unsaved applications that are both at
            // -1 compare equal.
            if (app == null || app.ID != _id)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

    }
}
