/*
 * Builds the Entity Framework Core model for admin access control and partitions: admin users and
 * groups, directory servers, per-partition and per-instance grants, tags, API keys, and the
 * partitions themselves. Two static helpers on the partial context each receive the ModelBuilder
 * and register relationships, indexes, value converters and seed rows. Most relationships use
 * HasOne<T>().WithMany() with no navigation properties, so only the foreign key column and its
 * delete rule exist. The seeded Default partition with Id 1 is the row that the column defaults in
 * ConfigurePartitions point at.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;

namespace ValbeLia;

public partial class AppDbContext : DbContext
{
    /// <summary>
    /// Each grant-like table follows one pattern: a unique index on (scope, principal) allows one
    /// grant per principal, and a child table with a unique (parent, Section) index holds at most
    /// one permission row per section.
    /// </summary>
    private static void ConfigureIdentity(ModelBuilder modelBuilder)
    {
        // The database column stores what SecretColumns.Converter produces, while the entity keeps
        // the value the converter maps back on load.
        modelBuilder.Entity<DirectoryServerModel>()
            .Property(x => x.ClientSecret)
            .HasConversion(SecretColumns.Converter);

        modelBuilder.Entity<AdminApiKeyModel>()
            .Property(x => x.Secret)
            .HasConversion(SecretColumns.Converter);

        // Deleting a directory server keeps its admin users but clears DirectoryServerId. This
        // only works when that property is nullable.
        modelBuilder.Entity<AdminUserModel>()
            .HasOne<DirectoryServerModel>()
            .WithMany()
            .HasForeignKey(x => x.DirectoryServerId)
            .OnDelete(DeleteBehavior.SetNull);

        // This index is not unique, so the database does not stop two users from sharing the same
        // Kind and UserName pair.
        modelBuilder.Entity<AdminUserModel>()
            .HasIndex(x => new { x.Kind, x.UserName });

        modelBuilder.Entity<AdminGroupModel>()
            .HasIndex(x => x.Name)
            .IsUnique();

        // Seed rows need fixed values, so the key is set to 1 explicitly. Changing any field here
        // changes the model and requires a new migration.
        modelBuilder.Entity<AdminGroupModel>().HasData(new AdminGroupModel
        {
            Id = 1,
            Name = "Administrators",
            Description = "Full access to everything, including security tags.",
            IsAdministrators = true,
        });

        modelBuilder.Entity<AdminGroupPermissionModel>()
            .HasOne<AdminGroupModel>()
            .WithMany()
            .HasForeignKey(x => x.AdminGroupId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<AdminGroupPermissionModel>()
            .HasIndex(x => new { x.AdminGroupId, x.Section })
            .IsUnique();

        modelBuilder.Entity<AdminGroupMemberModel>()
            .HasOne<AdminGroupModel>()
            .WithMany()
            .HasForeignKey(x => x.AdminGroupId)
            .OnDelete(DeleteBehavior.Cascade);
        // Stops the same principal from joining one group twice.
        modelBuilder.Entity<AdminGroupMemberModel>()
            .HasIndex(x => new { x.AdminGroupId, x.PrincipalKind, x.PrincipalId })
            .IsUnique();
        // The unique index starts with AdminGroupId, so it cannot serve lookups by principal
        // alone. This index handles queries that find every group for a given principal.
        modelBuilder.Entity<AdminGroupMemberModel>()
            .HasIndex(x => new { x.PrincipalKind, x.PrincipalId });

        modelBuilder.Entity<AdminGroupDirectoryMappingModel>()
            .HasOne<AdminGroupModel>()
            .WithMany()
            .HasForeignKey(x => x.AdminGroupId)
            .OnDelete(DeleteBehavior.Cascade);
        // Deleting a directory server removes its group mappings, while its admin users are kept
        // with a cleared link.
        modelBuilder.Entity<AdminGroupDirectoryMappingModel>()
            .HasOne<DirectoryServerModel>()
            .WithMany()
            .HasForeignKey(x => x.DirectoryServerId)
            .OnDelete(DeleteBehavior.Cascade);
        // This index is not unique, so one external group may map to several admin groups.
        modelBuilder.Entity<AdminGroupDirectoryMappingModel>()
            .HasIndex(x => x.ExternalGroup);

        modelBuilder.Entity<PartitionGrantModel>()
            .HasOne<PartitionModel>()
            .WithMany()
            .HasForeignKey(x => x.PartitionId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<PartitionGrantModel>()
            .HasIndex(x => new { x.PartitionId, x.PrincipalKind, x.PrincipalId })
            .IsUnique();

        modelBuilder.Entity<PartitionGrantPermissionModel>()
            .HasOne<PartitionGrantModel>()
            .WithMany()
            .HasForeignKey(x => x.PartitionGrantId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<PartitionGrantPermissionModel>()
            .HasIndex(x => new { x.PartitionGrantId, x.Section })
            .IsUnique();

        modelBuilder.Entity<InstanceGrantModel>()
            .HasOne<AtherInstanceModel>()
            .WithMany()
            .HasForeignKey(x => x.AtherInstanceModelId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<InstanceGrantModel>()
            .HasIndex(x => new { x.AtherInstanceModelId, x.PrincipalKind, x.PrincipalId })
            .IsUnique();

        modelBuilder.Entity<InstanceGrantPermissionModel>()
            .HasOne<InstanceGrantModel>()
            .WithMany()
            .HasForeignKey(x => x.InstanceGrantId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<InstanceGrantPermissionModel>()
            .HasIndex(x => new { x.InstanceGrantId, x.Section })
            .IsUnique();

        // Uniqueness is enforced on NormalizedName only; the Name column has no constraint of its
        // own.
        modelBuilder.Entity<TagModel>()
            .HasIndex(x => x.NormalizedName)
            .IsUnique();

        modelBuilder.Entity<EntityTagModel>()
            .HasOne<TagModel>()
            .WithMany()
            .HasForeignKey(x => x.TagId)
            .OnDelete(DeleteBehavior.Cascade);
        // EntityType and EntityKey have no foreign key, so removing a tagged entity leaves its tag
        // rows in place. Only deleting the tag cascades.
        modelBuilder.Entity<EntityTagModel>()
            .HasIndex(x => new { x.TagId, x.EntityType, x.EntityKey })
            .IsUnique();
        modelBuilder.Entity<EntityTagModel>()
            .HasIndex(x => new { x.EntityType, x.EntityKey });

        modelBuilder.Entity<TagRuleModel>()
            .HasOne<TagModel>()
            .WithMany()
            .HasForeignKey(x => x.TagId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<TagRuleModel>()
            .HasIndex(x => new { x.TagId, x.PrincipalKind, x.PrincipalId })
            .IsUnique();

        // A prefix matches at most one API key.
        modelBuilder.Entity<AdminApiKeyModel>()
            .HasIndex(x => x.Prefix)
            .IsUnique();
    }

    private static void ConfigurePartitions(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PartitionModel>()
            .HasIndex(x => x.Name)
            .IsUnique();
        modelBuilder.Entity<PartitionModel>()
            .HasOne<AudioNetworkConfigurationModel>()
            .WithMany()
            .HasForeignKey(x => x.ActiveConfigurationId)
            .OnDelete(DeleteBehavior.SetNull);
        // The database defaults of 1 for configurations and scheduler events depend on this seeded
        // row with Id 1 existing.
        modelBuilder.Entity<PartitionModel>().HasData(new PartitionModel
        {
            Id = 1,
            Name = "Default",
            IsDefault = true,
            IsEnabled = true,
            SortOrder = 0,
            CreatedAt = new DateTimeOffset(2026, 11, 29, 0, 0, 0, TimeSpan.Zero),
        });

        modelBuilder.Entity<PartitionInstanceModel>()
            .HasOne(x => x.Partition)
            .WithMany(x => x.Instances)
            .HasForeignKey(x => x.PartitionId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<PartitionInstanceModel>()
            .HasOne(x => x.AtherInstance)
            .WithMany()
            .HasForeignKey(x => x.AtherInstanceModelId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<PartitionInstanceModel>()
            .HasIndex(x => new { x.PartitionId, x.AtherInstanceModelId })
            .IsUnique();

        // A config belongs to a partition; existing configs (and any without an explicit partition)
        // land in the Default partition (id 1).
        modelBuilder.Entity<AudioNetworkConfigurationModel>()
            .Property(x => x.PartitionId)
            .HasDefaultValue(1L);
        modelBuilder.Entity<AudioNetworkConfigurationModel>()
            .HasOne<PartitionModel>()
            .WithMany()
            .HasForeignKey(x => x.PartitionId)
            .OnDelete(DeleteBehavior.Restrict);

        // Timed events are always scoped to a partition; pre-existing and partition-less rows land
        // in the Default partition (matching the AudioNetworkConfiguration pattern above).
        modelBuilder.Entity<SchedulerEventModel>()
            .Property(x => x.PartitionId)
            .HasDefaultValue(1L);
        modelBuilder.Entity<SchedulerEventModel>()
            .HasOne<PartitionModel>()
            .WithMany() // FK lives on the event, not the partition (no back-reference)
            .HasForeignKey(x => x.PartitionId)
            .OnDelete(DeleteBehavior.Restrict); // RESTRICT mirrors AudioNetworkConfigurationModel.PartitionId

        // Deleting the partition named as the default clears DefaultPartitionId, leaving the
        // defaults row in place.
        modelBuilder.Entity<CoreInstanceDefaultsModel>()
            .HasOne<PartitionModel>()
            .WithMany()
            .HasForeignKey(x => x.DefaultPartitionId)
            .OnDelete(DeleteBehavior.SetNull);
    }
}
