/*
 * Adds cascading cleanup for audio entity rows and partition-scoped global query filters to the
 * context. The removal methods only mark tracked rows as deleted or changed, and no SaveChanges is
 * called here, so the caller's later save applies them together. The removal methods handle the
 * referencing junction rows before the entities themselves. ConfigurePartitionScope builds filters
 * that read this context's PartitionScope: a null scope lets every row through, and otherwise rows
 * must trace back to an in-scope network configuration, either directly or through the Ather
 * instance junction.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using System.Linq.Expressions;
using System.Reflection;

namespace ValbeLia;

public partial class AppDbContext : Microsoft.EntityFrameworkCore.DbContext
{
    /// <summary>
    /// Removes all <see cref="ValbeLia.Models.AudioStreamChannelAssociationModel"/> rows where either the source
    /// or destination points to any entity in <paramref name="entityIds"/> (e.g. before deleting those AudioChannel rows).
    /// </summary>
    public void RemoveAudioStreamChannelAssociationsForEntities(
        global::System.Collections.Generic.IEnumerable<long> entityIds
    )
    {
        // Materializing once lets both Contains checks reuse the list, and an empty input returns
        // before any query runs.
        var ids = entityIds.ToList();
        if (ids.Count == 0)
        {
            return;
        }

        // Matches are loaded so RemoveRange can mark each tracked row Deleted; the actual delete
        // waits for SaveChanges.
        var associations = AudioStreamChannelAssociation
            .Where(a => ids.Contains(a.SourceEntityId) || ids.Contains(a.DestinationEntityId))
            .ToList();

        if (associations.Count > 0)
        {
            AudioStreamChannelAssociation.RemoveRange(associations);
        }
    }

    /// <summary>Deletes the specified audio entity rows and all rows that reference them (stream/PL/recording junctions, PL entity slots).</summary>
    public void RemoveAudioEntities(IQueryable<global::ValbeLia.Models.AudioEntityModel> entitiesQuery) =>
        RemoveAudioEntities(entitiesQuery.ToList());

    /// <summary>Deletes the specified audio entity rows and all rows that reference them (stream/PL/recording junctions, PL entity slots).</summary>
    public void RemoveAudioEntities(global::System.Collections.Generic.IReadOnlyCollection<global::ValbeLia.Models.AudioEntityModel> entities)
    {
        // Entities without an Id are left out of junction cleanup but are still passed to
        // AudioEntity.RemoveRange at the end.
        var ids = entities.Where(e => e.Id.HasValue).Select(e => e.Id!.Value).ToList();
        RemoveAudioStreamChannelAssociationsForEntities(ids);
        if (ids.Count > 0)
        {
            AudioRecordingSourceChannelAssociation.RemoveRange(
                AudioRecordingSourceChannelAssociation
                    .Where(a => ids.Contains(a.SourceAudioEntityModelId))
                    .ToList());

            // A link can reference two entities, and only the matching side is cleared. With talk
            // 5, listen 9 and ids {5}, the listen side stays 9 and the link survives. With ids {5,
            // 9} both sides become null and the link is removed.
            foreach (var link in PartyLineChannelAssociation.Where(a =>
                (a.TalkAudioEntityModelId != null && ids.Contains(a.TalkAudioEntityModelId.Value)) ||
                (a.ListenAudioEntityModelId != null && ids.Contains(a.ListenAudioEntityModelId.Value))).ToList())
            {
                if (link.TalkAudioEntityModelId is { } t && ids.Contains(t))
                {
                    link.TalkAudioEntityModelId = null;
                }

                if (link.ListenAudioEntityModelId is { } l && ids.Contains(l))
                {
                    link.ListenAudioEntityModelId = null;
                }

                if (link.TalkAudioEntityModelId == null && link.ListenAudioEntityModelId == null)
                {
                    PartyLineChannelAssociation.Remove(link);
                }
            }
        }

        // Runs after the referencing rows are handled, and also when no entity had an Id.
        AudioEntity.RemoveRange(entities);
    }

	private void ConfigurePartitionScope(ModelBuilder modelBuilder)
	{
		modelBuilder.Entity<AudioNetworkConfigurationModel>()
			.HasQueryFilter(c => this.PartitionScope == null || this.PartitionScope.Contains(c.PartitionId));

		// The junction passes only if its configuration appears in the AudioNetworkConfiguration
		// set, which is itself filtered by scope above.
		var atherAnpc = modelBuilder.Entity<AtherInstanceAudioNetworkConfigurationModel>();
		atherAnpc.HasQueryFilter(j =>
			this.PartitionScope == null ||
			this.AudioNetworkConfiguration.Any(c => c.Id == j.AudioNetworkConfigurationModelId));

		modelBuilder.Entity<SchedulerEventModel>()
			.HasQueryFilter(e => this.PartitionScope == null || this.PartitionScope.Contains(e.PartitionId));

		// A party line passes through either its junction or an intramesh cluster whose
		// configuration is in the filtered configuration set.
		modelBuilder.Entity<PartyLineModel>()
			.HasQueryFilter(pl =>
				(this.PartitionScope == null) ||
				(pl.AtherInstanceAudioNetworkConfigurationModelId != null && this.AtherInstanceAudioNetworkConfiguration.Any(j => j.Id == pl.AtherInstanceAudioNetworkConfigurationModelId)) ||
				(pl.IntrameshClusterModelId != null && this.IntrameshCluster.Any(c => c.Id == pl.IntrameshClusterModelId && this.AudioNetworkConfiguration.Any(n => n.Id == c.AudioNetworkConfigurationModelId))));

		// The context is embedded as a constant, the same shape the lambdas above produce for
		// this, so the generated filters read PartitionScope and the junction set through it.
		ConstantExpression ctx = Expression.Constant(this);
		var scopedAnpcIds = Expression.Property(ctx, "AtherInstanceAudioNetworkConfiguration");

		// If PartitionScope is null, everything passes. Otherwise filter by scoped ANPC sets.
		var scopeNullCheck = Expression.Equal(Expression.Property(ctx, "PartitionScope"), Expression.Constant(null, typeof(IReadOnlySet<long>)));

		// Generic helper for non-partitioned child types
		var anyMethod = typeof(Queryable).GetMethods().Single(m => m.Name == "Any" && m.GetParameters().Length == 2).MakeGenericMethod(typeof(AtherInstanceAudioNetworkConfigurationModel));

		// The list is snapshotted before the loop. Types that already have a filter, including
		// those set above, are skipped, so only the remaining types with a long or long?
		// AtherInstanceAudioNetworkConfigurationModelId get one.
		foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
		{
			var clrType = entityType.ClrType;
			if (clrType == typeof(AtherInstanceAudioNetworkConfigurationModel)) continue;
			if (entityType.GetQueryFilter() != null) continue;

			var prop = clrType.GetProperty("AtherInstanceAudioNetworkConfigurationModelId");
			if (prop == null) continue;
			if (prop.PropertyType != typeof(long) && prop.PropertyType != typeof(long?)) continue;

			var param = Expression.Parameter(clrType, "x");
			var member = Expression.Property(param, prop);
			var innerParam = Expression.Parameter(typeof(AtherInstanceAudioNetworkConfigurationModel), "j");
			// The member is converted to long? so one comparison shape serves both property types.
			var inner = Expression.Equal(Expression.Property(innerParam, "Id"), Expression.Convert(member, typeof(long?)));
			var any = Expression.Call(anyMethod, scopedAnpcIds, Expression.Lambda<Func<AtherInstanceAudioNetworkConfigurationModel, bool>>(inner, innerParam));

			Expression body = Expression.OrElse(scopeNullCheck, any);
			// With a nullable key, a row whose key is null always passes. A row with key 7 passes
			// only when the scope is null or the filtered junction set contains Id 7.
			if (prop.PropertyType == typeof(long?))
			{
				var isNull = Expression.Equal(member, Expression.Constant(null, typeof(long?)));
				body = Expression.OrElse(isNull, body);
			}
			entityType.SetQueryFilter(Expression.Lambda(body, param));
		}
	}
}
