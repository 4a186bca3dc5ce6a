using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The fields the other pieces of the site service use: the database, the cores' connections,
/// the log and the routing helper over the same database.
/// </summary>
public partial class SchedulerSiteService
{
    private readonly AppDbContext context;
    private readonly AtherInstanceManager instanceManager;
    private readonly ILogger<SchedulerSiteService> logger;
    private readonly SchedulerRouting routing;

    public SchedulerSiteService(AppDbContext context, AtherInstanceManager instanceManager, ILogger<SchedulerSiteService> logger)
    {
        this.context = context;
        this.instanceManager = instanceManager;
        this.logger = logger;
        routing = new SchedulerRouting(this.context);
    }
}
