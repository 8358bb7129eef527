namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// Result codes of IApplicationService.CreateApplication.
    /// </summary>
    public enum CreateApplicationStatus
    {
        Success = 0,
        DuplicateApplicationName = 1
    }
}
