/*
 * Service layer for applications that wraps IApplicationDao, which must be injected through the
 * ApplicationDao property before any call. It creates an application from a name and reports a
 * status code, and it looks applications up by name.
 */
using Ixtedex.SalaryPrj.Security.Dao;
using Ixtedex.SalaryPrj.Security.DomainModel;
using Spring.Transaction.Interceptor;

namespace Ixtedex.SalaryPrj.Security.Service
{
    public class ApplicationService : IApplicationService
    {
        private IApplicationDao _applicationDao;

        public IApplicationDao ApplicationDao
        {
            get { return _applicationDao; }
            set { _applicationDao = value; }
        }

        [Transaction(ReadOnly=false)]
        public int CreateApplication(string applicationName)
        {
            Application application = new Application();
            application.Name = applicationName;

            _applicationDao.CreateApplication(application);

            // Success is judged only by the ID assigned on save: above zero means success, while
            // an ID still at the constructor's -1, or zero, is reported as
            // DuplicateApplicationName.
            if (application.ID > 0) return (int)CreateApplicationStatus.Success;
            else return (int)CreateApplicationStatus.DuplicateApplicationName;
        }


        public Application GetApplication(string applicationName)
        {
            return _applicationDao.GetApplication(applicationName);
        }

        public bool ApplicationExists(string applicationName)
        {
            // True exactly when the DAO's name lookup returns an application; more than one
            // distinct match makes that lookup throw rather than return.
            Application application = _applicationDao.GetApplication(applicationName);

            if (application != null)
                return true;

            return false;
        }
    }
}
