using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.Models;

namespace ValbeLia.Drift;

/// <summary>
/// Watches <c>AppDbContext</c> change tracking for writes touching a configuration
/// entity or one of its dependents, and requests a drift check when one is saved.
///
/// The set of configuration entities is taken from EF's model metadata rather than
/// from table names, and resolved once per interceptor instance, never once per save.
/// </summary>
public sealed class ConfigurationChangeInterceptor : SaveChangesInterceptor
{
    /// <summary>
    /// Receives one request per save that touches configuration; saves touching nothing watched
    /// request no check.
    /// </summary>
    private readonly ConfigurationDriftService _drift;

    // Resolved lazily, on the first save.
    private IReadOnlySet<Type>? _configurationTypes;

    public ConfigurationChangeInterceptor(ConfigurationDriftService drift)
    {
        _drift = drift;
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData,
        InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        Inspect(eventData.Context);

        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        Inspect(eventData.Context);

        return base.SavingChanges(eventData, result);
    }

    private void Inspect(DbContext? context)
    {
        if (context is null)
        {
            return;
        }

        var types = _configurationTypes ??= ConfigurationTypes(context.Model);

        // The check runs before saving, so it counts writes that may still fail; Unchanged and
        // Detached entries never trigger it.
        var configurationWrite = context.ChangeTracker.Entries().Any(e =>
            e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted &&
            types.Contains(e.Metadata.ClrType));

        if (configurationWrite)
        {
            _drift.RequestCheck();
        }
    }

    // Foreign key columns by which the junction between instances and their audio
    // network configurations is recognised.
    private static readonly string[] JunctionColumns =
        ["AtherInstanceAudioNetworkConfigurationModelId", "InstanceAudioNetworkConfigurationModelId"];

    /// <summary>
    /// Every entity type whose rows hold configuration: the watched roots, the junction
    /// entities, and every entity transitively reachable from them through a principal →
    /// dependent relationship.
    /// </summary>
    public static IReadOnlySet<Type> ConfigurationTypes(IModel model)
    {
        var roots = new[]
        {
            typeof(AtherInstanceAudioNetworkConfigurationModel),
            typeof(AudioNetworkConfigurationModel)
        };

        // Roots missing from the model are dropped rather than failing.
        var found = new HashSet<IEntityType?>(roots.Select(model.FindEntityType).OfType<IEntityType>());

        // The junction has no navigation to walk from, so it is recognised by its
        // foreign key columns.
        foreach (var entity in model.GetEntityTypes().Where(t =>
             JunctionColumns.Any(c => t.FindProperty(c) != null)))
        {
            found.Add(entity);
        }

        // Breadth-first walk over foreign keys; HashSet.Add returning false stops cycles and types
        // already reached from being queued again.
        var queue = new Queue<IEntityType>(found.OfType<IEntityType>());
        while (queue.TryDequeue(out var principal))
        {
            // Owned types and self-references are reached the same way, since they also carry a
            // foreign key to their principal.
            foreach (var dependent in model.GetEntityTypes().Where(t =>
                         t.GetForeignKeys().Any(fk => fk.PrincipalEntityType == principal)))
            {
                if (found.Add(dependent))
                {
                    queue.Enqueue(dependent);
                }
            }
        }

        // The set holds CLR types, so shared-type entities that map to one CLR type collapse into
        // a single entry.
        return found.Select(t => t!.ClrType).ToHashSet();
    }
}
