using Ixtedex.SalaryPrj.Security.DomainModel;
using Ixtedex.SalaryPrj.Security.Dao;

namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// interface for application level services.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Gets or sets the application dao.
        /// <seealso cref="Dao.IApplicationDao"/>
        /// </summary>
        /// <value>The application dao.</value>
        IApplicationDao ApplicationDao { get; set; }

        /// <summary>
        /// Gets the application.
        /// <seealso cref="DomainModel.Application"/>
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns></returns>
        Application GetApplication(string applicationName);

        /// <summary>
        /// Creates the application.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns></returns>
        int CreateApplication(string applicationName);

        /// <summary>
        /// Applications the exists.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns></returns>
        bool ApplicationExists(string applicationName);
    }
}
