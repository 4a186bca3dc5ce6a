/*
 * Part of the EF Core context that holds a fixed, static set of model types covering partitions,
 * instances, admin users and groups, grants, tags and API keys, for membership checks elsewhere in
 * the context.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia
{
    public partial class AppDbContext : DbContext
    {
        /// <summary>
        /// Lookups match exact types only, so a subclass of a listed model is not included. The set
        /// is built once per process; readonly fixes only the reference, so entries could still be
        /// added at runtime. A duplicate entry would be silently ignored.
        /// </summary>
        private static readonly HashSet<Type> AccessTypes = new HashSet<Type>
        {
            typeof(PartitionModel),
            typeof(PartitionInstanceModel),
            typeof(AudioNetworkConfigurationModel),
            typeof(AtherInstanceModel),
            typeof(AdminUserModel),
            typeof(AdminGroupModel),
            typeof(AdminGroupPermissionModel),
            typeof(AdminGroupMemberModel),
            typeof(AdminGroupDirectoryMappingModel),
            typeof(PartitionGrantModel),
            typeof(PartitionGrantPermissionModel),
            typeof(InstanceGrantModel),
            typeof(InstanceGrantPermissionModel),
            typeof(TagModel),
            typeof(EntityTagModel),
            typeof(TagRuleModel),
            typeof(AdminApiKeyModel),
        };
    }
}
