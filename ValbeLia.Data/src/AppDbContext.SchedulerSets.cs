/*
 * Exposes five scheduler model types as Entity Framework Core DbSet properties on the partial
 * context, for querying and saving them.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;

namespace ValbeLia
{
    public partial class AppDbContext : DbContext
    {
        /// <summary>
        /// EF Core maps the model type of each public DbSet property as an entity.
        /// </summary>
        public DbSet<SchedulerGroupModel> SchedulerGroup { get; set; }
        public DbSet<SchedulerGroupResourceModel> SchedulerGroupResource { get; set; }
        public DbSet<SchedulerEventFeedModel> SchedulerEventFeed { get; set; }
        public DbSet<SchedulerEventReceiveModel> SchedulerEventReceive { get; set; }
        public DbSet<SchedulerEventPartyLineRoleModel> SchedulerEventPartyLineRole { get; set; }
    }
}
