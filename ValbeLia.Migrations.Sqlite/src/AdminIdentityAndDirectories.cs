using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129163034_AdminIdentityAndDirectories")]
    public partial class AdminIdentityAndDirectories : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Admin users, groups, directory servers, grants and tags replace the legacy login,
            // domain and directory tables.
            migrationBuilder.CreateTable(
                name: "AdminApiKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Prefix = table.Column<string>(type: "TEXT", maxLength: 32, nullable: false),
                    Secret = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    CreatedBy = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    ExpiresAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    LastUsedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    RevokedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Prefix is unique through its index below, so a lookup by prefix finds at
                    // most one key. The timestamps are stored as TEXT, so comparisons in raw SQL
                    // are string comparisons.
                    table.PrimaryKey("PK_AdminApiKey", x => x.Id);
                });

            // This table is created ahead of the mapping, member and permission tables, whose
            // foreign keys point here.
            migrationBuilder.CreateTable(
                name: "AdminGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    IsAdministrators = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Row 1 is seeded below with an explicit Id, and SQLite's autoincrement then
                    // hands later groups Ids above 1.
                    table.PrimaryKey("PK_AdminGroup", x => x.Id);
                });

            // This table is created ahead of AdminGroupDirectoryMapping and AdminUser, which
            // reference it.
            migrationBuilder.CreateTable(
                name: "DirectoryServer",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseForAdmin = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseForPanelUsers = table.Column<bool>(type: "INTEGER", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Host = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Transport = table.Column<int>(type: "INTEGER", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "TEXT", nullable: true),
                    BindFormat = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    UserFilter = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NestedGroups = table.Column<bool>(type: "INTEGER", nullable: false),
                    SessionHours = table.Column<int>(type: "INTEGER", nullable: false),
                    TenantId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    ClientId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    ClientSecret = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    AuthorityHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true)
                },
                constraints: table =>
                {
                    // Domain, Host and BaseDn are required on every row whatever its Kind, and the
                    // remaining settings may be null.
                    table.PrimaryKey("PK_DirectoryServer", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AdminGroupDirectoryMapping",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AdminGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryServerId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternalGroup = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminGroupDirectoryMapping", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AdminGroupDirectoryMapping_AdminGroup_AdminGroupId",
                        column: x => x.AdminGroupId,
                        principalTable: "AdminGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The server link is optional, yet deleting a server deletes its mappings. A
                    // mapping with a null DirectoryServerId is not touched by any server delete.
                    table.ForeignKey(
                        name: "FK_AdminGroupDirectoryMapping_DirectoryServer_DirectoryServerId",
                        column: x => x.DirectoryServerId,
                        principalTable: "DirectoryServer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AdminGroupMember",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AdminGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    PrincipalKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PrincipalId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // PrincipalKind and PrincipalId carry no foreign key, so removing the
                    // principal elsewhere leaves its membership rows in place.
                    table.PrimaryKey("PK_AdminGroupMember", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AdminGroupMember_AdminGroup_AdminGroupId",
                        column: x => x.AdminGroupId,
                        principalTable: "AdminGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AdminGroupPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AdminGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    Section = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminGroupPermission", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AdminGroupPermission_AdminGroup_AdminGroupId",
                        column: x => x.AdminGroupId,
                        principalTable: "AdminGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AdminUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    DirectoryServerId = table.Column<long>(type: "INTEGER", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    ExternalId = table.Column<string>(type: "TEXT", maxLength: 128, nullable: true),
                    PasswordHash = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    Disabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    LastSignInAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminUser", x => x.Id);
                    // Unlike the mappings, users survive a server delete, and their
                    // DirectoryServerId is set to null.
                    table.ForeignKey(
                        name: "FK_AdminUser_DirectoryServer_DirectoryServerId",
                        column: x => x.DirectoryServerId,
                        principalTable: "DirectoryServer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            migrationBuilder.CreateTable(
                name: "Tag",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    NormalizedName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    IsSecurity = table.Column<bool>(type: "INTEGER", nullable: false),
                    Color = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    // Only NormalizedName is unique, so two tags may share a Name but not a
                    // normalized form.
                    table.PrimaryKey("PK_Tag", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "EntityTag",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TagId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityType = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    EntityKey = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false)
                },
                constraints: table =>
                {
                    // EntityType and EntityKey are free text with no foreign key, so a tag link
                    // outlives the entity it names.
                    table.PrimaryKey("PK_EntityTag", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EntityTag_Tag_TagId",
                        column: x => x.TagId,
                        principalTable: "Tag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InstanceGrant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PrincipalKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PrincipalId = table.Column<long>(type: "INTEGER", nullable: false),
                    OverridePermissions = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceGrant", x => x.Id);
                    // Deleting an instance deletes its grants, and through the next table it also
                    // deletes their permissions.
                    table.ForeignKey(
                        name: "FK_InstanceGrant_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InstanceGrantPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstanceGrantId = table.Column<long>(type: "INTEGER", nullable: false),
                    Section = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceGrantPermission", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InstanceGrantPermission_InstanceGrant_InstanceGrantId",
                        column: x => x.InstanceGrantId,
                        principalTable: "InstanceGrant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PartitionGrant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartitionId = table.Column<long>(type: "INTEGER", nullable: false),
                    PrincipalKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PrincipalId = table.Column<long>(type: "INTEGER", nullable: false),
                    OverridePermissions = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionGrant", x => x.Id);
                    // The Partition table must already exist when this runs, because the foreign
                    // key names it.
                    table.ForeignKey(
                        name: "FK_PartitionGrant_Partition_PartitionId",
                        column: x => x.PartitionId,
                        principalTable: "Partition",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PartitionGrantPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartitionGrantId = table.Column<long>(type: "INTEGER", nullable: false),
                    Section = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionGrantPermission", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PartitionGrantPermission_PartitionGrant_PartitionGrantId",
                        column: x => x.PartitionGrantId,
                        principalTable: "PartitionGrant",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TagRule",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TagId = table.Column<long>(type: "INTEGER", nullable: false),
                    PrincipalKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PrincipalId = table.Column<long>(type: "INTEGER", nullable: false),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    Effect = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TagRule", x => x.Id);
                    // With the unique index below, each principal holds at most one rule, and so
                    // one Effect, per tag.
                    table.ForeignKey(
                        name: "FK_TagRule_Tag_TagId",
                        column: x => x.TagId,
                        principalTable: "Tag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Group 1 is the Administrators group that the copied local users join.
            migrationBuilder.InsertData(
                table: "AdminGroup",
                columns: new[] { "Id", "Description", "IsAdministrators", "Name" },
                columnTypes: new[] { "INTEGER", "TEXT", "INTEGER", "TEXT" },
                values: new object[] { 1L, "Full access to everything, including security tags.", true, "Administrators" });

            migrationBuilder.CreateIndex(
                name: "IX_AdminApiKey_Prefix",
                table: "AdminApiKey",
                column: "Prefix",
                unique: true);

            // Group names are unique, so no later group can take the name of the seeded row 1.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroup_Name",
                table: "AdminGroup",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_AdminGroupId",
                table: "AdminGroupDirectoryMapping",
                column: "AdminGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_DirectoryServerId",
                table: "AdminGroupDirectoryMapping",
                column: "DirectoryServerId");

            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_ExternalGroup",
                table: "AdminGroupDirectoryMapping",
                column: "ExternalGroup");

            // A principal can join a group only once, and a duplicate membership fails to insert.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupMember_AdminGroupId_PrincipalKind_PrincipalId",
                table: "AdminGroupMember",
                columns: new[] { "AdminGroupId", "PrincipalKind", "PrincipalId" },
                unique: true);

            // This index is not unique, because a principal appears once for each group it belongs
            // to. It serves lookups by principal across all groups.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupMember_PrincipalKind_PrincipalId",
                table: "AdminGroupMember",
                columns: new[] { "PrincipalKind", "PrincipalId" });

            // Each group holds one access level per section, and the grant permission tables below
            // keep the same rule.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupPermission_AdminGroupId_Section",
                table: "AdminGroupPermission",
                columns: new[] { "AdminGroupId", "Section" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AdminUser_DirectoryServerId",
                table: "AdminUser",
                column: "DirectoryServerId");

            // This index is not unique, so the database accepts two users of the same Kind with
            // the same UserName.
            migrationBuilder.CreateIndex(
                name: "IX_AdminUser_Kind_UserName",
                table: "AdminUser",
                columns: new[] { "Kind", "UserName" });

            migrationBuilder.CreateIndex(
                name: "IX_EntityTag_EntityType_EntityKey",
                table: "EntityTag",
                columns: new[] { "EntityType", "EntityKey" });

            // A tag can be attached to a given entity only once.
            migrationBuilder.CreateIndex(
                name: "IX_EntityTag_TagId_EntityType_EntityKey",
                table: "EntityTag",
                columns: new[] { "TagId", "EntityType", "EntityKey" },
                unique: true);

            // Each principal gets one grant per instance, and its section permissions hang off
            // that grant.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceGrant_AtherInstanceModelId_PrincipalKind_PrincipalId",
                table: "InstanceGrant",
                columns: new[] { "AtherInstanceModelId", "PrincipalKind", "PrincipalId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_InstanceGrantPermission_InstanceGrantId_Section",
                table: "InstanceGrantPermission",
                columns: new[] { "InstanceGrantId", "Section" },
                unique: true);

            // Each principal gets one grant per partition, as with instances.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionGrant_PartitionId_PrincipalKind_PrincipalId",
                table: "PartitionGrant",
                columns: new[] { "PartitionId", "PrincipalKind", "PrincipalId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PartitionGrantPermission_PartitionGrantId_Section",
                table: "PartitionGrantPermission",
                columns: new[] { "PartitionGrantId", "Section" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Tag_NormalizedName",
                table: "Tag",
                column: "NormalizedName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TagRule_TagId_PrincipalKind_PrincipalId",
                table: "TagRule",
                columns: new[] { "TagId", "PrincipalKind", "PrincipalId" },
                unique: true);

            // The copy reads the legacy tables, so they are dropped only afterwards.
            foreach (var sql in IdentitySql.Up(SqlDialect.Sqlite))
            {
                // The statements run in the order IdentitySql.Up yields them, after the seed and
                // the unique indexes. A copied row that breaks a unique index makes its statement
                // fail.
                migrationBuilder.Sql(sql);
            }

            // Rows that were not copied are lost here, and Down can bring back only what the new
            // tables hold.
            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "Domain");

            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");

            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelInstanceDirectory");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The legacy tables come back first, so the copy can fill them before the new tables
            // are dropped.
            migrationBuilder.CreateTable(
                name: "ActiveDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AccessLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Section = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // This table is keyed by int, not long, as LocalUserGroup is too.
                    table.PrimaryKey("PK_ActiveDirectoryGroup", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Domain",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    LdapServerIp = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    LdapServerPort = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Domain", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LocalUserGroup",
                columns: table => new
                {
                    GroupId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalUserGroup", x => x.GroupId);
                });

            migrationBuilder.CreateTable(
                name: "Login",
                columns: table => new
                {
                    UserName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    GroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    Password = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // Login is keyed by UserName alone, so the copy back can hold only one row per
                    // user name, while AdminUser's index allows more than one.
                    table.PrimaryKey("PK_Login", x => x.UserName);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelInstanceDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AtherInstanceModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    Transport = table.Column<int>(type: "INTEGER", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "TEXT", nullable: true),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Host = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    BindFormat = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    UserFilter = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NestedGroups = table.Column<bool>(type: "INTEGER", nullable: false),
                    SessionHours = table.Column<int>(type: "INTEGER", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    EntraTenantId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    EntraClientId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    EntraAuthorityHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    EntraSessionHours = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelInstanceDirectory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelInstanceDirectory_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPanelDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    Enabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    Transport = table.Column<int>(type: "INTEGER", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "TEXT", nullable: true),
                    Domain = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    Host = table.Column<string>(type: "TEXT", maxLength: 253, nullable: false),
                    BaseDn = table.Column<string>(type: "TEXT", maxLength: 500, nullable: false),
                    BindFormat = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    UserFilter = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    NestedGroups = table.Column<bool>(type: "INTEGER", nullable: false),
                    SessionHours = table.Column<int>(type: "INTEGER", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    EntraTenantId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    EntraClientId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    EntraAuthorityHost = table.Column<string>(type: "TEXT", maxLength: 253, nullable: true),
                    EntraSessionHours = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelDirectory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPanelDirectory_AudioNetworkConfiguration_AudioNetworkConfigurationModelId",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // At most one directory row may exist per configuration.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectory_AudioNetworkConfigurationModelId",
                table: "WebPanelDirectory",
                column: "AudioNetworkConfigurationModelId",
                unique: true);

            // At most one directory row may exist per instance.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelInstanceDirectory_AtherInstanceModelId",
                table: "WebPanelInstanceDirectory",
                column: "AtherInstanceModelId",
                unique: true);

            // This runs once every legacy table and its unique index exist and before any new
            // table is dropped, because the copy reads from the new tables.
            foreach (var sql in IdentitySql.Down(SqlDialect.Sqlite))
            {
                migrationBuilder.Sql(sql);
            }

            // Tables that point at others go first, so the rules, permissions, links and users are
            // dropped before Tag, the grants, DirectoryServer and AdminGroup.
            migrationBuilder.DropTable(
                name: "TagRule");

            migrationBuilder.DropTable(
                name: "PartitionGrantPermission");

            migrationBuilder.DropTable(
                name: "PartitionGrant");

            migrationBuilder.DropTable(
                name: "InstanceGrantPermission");

            migrationBuilder.DropTable(
                name: "InstanceGrant");

            migrationBuilder.DropTable(
                name: "EntityTag");

            // Tag goes after TagRule and EntityTag, which point at it.
            migrationBuilder.DropTable(
                name: "Tag");

            migrationBuilder.DropTable(
                name: "AdminUser");

            migrationBuilder.DropTable(
                name: "AdminGroupPermission");

            migrationBuilder.DropTable(
                name: "AdminGroupMember");

            migrationBuilder.DropTable(
                name: "AdminGroupDirectoryMapping");

            // DirectoryServer goes after AdminUser and the mappings, which reference it.
            migrationBuilder.DropTable(
                name: "DirectoryServer");

            // AdminGroup goes only after its mappings, members and permissions.
            migrationBuilder.DropTable(
                name: "AdminGroup");

            // AdminApiKey has no foreign keys in either direction, so its place in the order does
            // not matter.
            migrationBuilder.DropTable(
                name: "AdminApiKey");
        }
    }
}
