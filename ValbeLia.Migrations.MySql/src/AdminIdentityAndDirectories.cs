using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.MigrationSql;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// Admin identity: admin users and groups, directory servers, partition and instance grants,
    /// tags and API keys replace Login, LocalUserGroup, Domain, ActiveDirectoryGroup and the panel
    /// directory tables. IdentitySql moves the rows across; the local Login accounts become local
    /// admin users in the Administrators group (Id 1).
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261129163050_AdminIdentityAndDirectories")]
    public partial class AdminIdentityAndDirectories : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tag, DirectoryServer and AdminGroup come first because tables created later hold
            // foreign keys to them.
            migrationBuilder.CreateTable(
                name: "Tag",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NormalizedName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsSecurity = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Color = table.Column<string>(type: "varchar(20)", maxLength: 20, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tag", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Uniqueness is on NormalizedName, not Name. Two tags whose names normalize to the
            // same value are rejected even if their Name differs.
            migrationBuilder.CreateIndex(
                name: "IX_Tag_NormalizedName",
                table: "Tag",
                column: "NormalizedName",
                unique: true);

            // Created before AdminUser and AdminGroupDirectoryMapping, whose DirectoryServerId
            // points here. Name has no unique index, so the database allows two servers with one
            // name.
            migrationBuilder.CreateTable(
                name: "DirectoryServer",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    UseForAdmin = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    UseForPanelUsers = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    Domain = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Host = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BindFormat = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseDn = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserFilter = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NestedGroups = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    TenantId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ClientId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ClientSecret = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AuthorityHost = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryServer", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateTable(
                name: "AdminGroup",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsAdministrators = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminGroup", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // A repeated group name, including a second Administrators, is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroup_Name",
                table: "AdminGroup",
                column: "Name",
                unique: true);

            // Seeds the Administrators group with the explicit Id 1 before IdentitySql runs, since
            // the migrated local accounts join group 1. After an explicit insert, MySQL moves the
            // auto-increment counter past 1, so the next generated group Id is 2 or higher.
            migrationBuilder.InsertData(
                table: "AdminGroup",
                columns: new[] { "Id", "Description", "IsAdministrators", "Name" },
                columnTypes: new[] { "bigint", "varchar(1000)", "tinyint(1)", "varchar(200)" },
                values: new object[] { 1L, "Full access to everything, including security tags.", true, "Administrators" });

            // PrincipalId has no foreign key, so the database keeps a grant when whatever the
            // PrincipalKind and PrincipalId pair names is deleted.
            migrationBuilder.CreateTable(
                name: "PartitionGrant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartitionId = table.Column<long>(type: "bigint", nullable: false),
                    PrincipalKind = table.Column<int>(type: "int", nullable: false),
                    PrincipalId = table.Column<long>(type: "bigint", nullable: false),
                    OverridePermissions = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartitionGrant", x => x.Id);
                    // Deleting a partition deletes its grants and, through the permission foreign
                    // key, their permissions.
                    table.ForeignKey(
                        name: "FK_PartitionGrant_Partition_PartitionId",
                        column: x => x.PartitionId,
                        principalTable: "Partition",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one grant per principal per partition. PartitionId leads, so this index also
            // serves the partition foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionGrant_PartitionId_PrincipalKind_PrincipalId",
                table: "PartitionGrant",
                columns: new[] { "PartitionId", "PrincipalKind", "PrincipalId" },
                unique: true);

            migrationBuilder.CreateTable(
                name: "PartitionGrantPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PartitionGrantId = table.Column<long>(type: "bigint", nullable: false),
                    Section = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one access level per section within a grant; a second row for the same
            // Section is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_PartitionGrantPermission_PartitionGrantId_Section",
                table: "PartitionGrantPermission",
                columns: new[] { "PartitionGrantId", "Section" },
                unique: true);

            // Mirrors PartitionGrant, with AtherInstance as the scope.
            migrationBuilder.CreateTable(
                name: "InstanceGrant",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    PrincipalKind = table.Column<int>(type: "int", nullable: false),
                    PrincipalId = table.Column<long>(type: "bigint", nullable: false),
                    OverridePermissions = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceGrant", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InstanceGrant_AtherInstance_AtherInstanceModelId",
                        column: x => x.AtherInstanceModelId,
                        principalTable: "AtherInstance",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one grant per principal per instance, and also serves the instance foreign
            // key.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceGrant_AtherInstanceModelId_PrincipalKind_PrincipalId",
                table: "InstanceGrant",
                columns: new[] { "AtherInstanceModelId", "PrincipalKind", "PrincipalId" },
                unique: true);

            migrationBuilder.CreateTable(
                name: "InstanceGrantPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    InstanceGrantId = table.Column<long>(type: "bigint", nullable: false),
                    Section = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one access level per section within an instance grant.
            migrationBuilder.CreateIndex(
                name: "IX_InstanceGrantPermission_InstanceGrantId_Section",
                table: "InstanceGrantPermission",
                columns: new[] { "InstanceGrantId", "Section" },
                unique: true);

            // Rules use the same PrincipalKind and PrincipalId pair as grants, again with no
            // foreign key to the principal.
            migrationBuilder.CreateTable(
                name: "TagRule",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    TagId = table.Column<long>(type: "bigint", nullable: false),
                    PrincipalKind = table.Column<int>(type: "int", nullable: false),
                    PrincipalId = table.Column<long>(type: "bigint", nullable: false),
                    AccessLevel = table.Column<int>(type: "int", nullable: false),
                    Effect = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TagRule", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TagRule_Tag_TagId",
                        column: x => x.TagId,
                        principalTable: "Tag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one rule per principal per tag, so a principal cannot hold two rules with
            // different Effect values on the same tag.
            migrationBuilder.CreateIndex(
                name: "IX_TagRule_TagId_PrincipalKind_PrincipalId",
                table: "TagRule",
                columns: new[] { "TagId", "PrincipalKind", "PrincipalId" },
                unique: true);

            // EntityType and EntityKey name the tagged row as strings with no foreign key, so
            // deleting that row leaves its tag links behind.
            migrationBuilder.CreateTable(
                name: "EntityTag",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    TagId = table.Column<long>(type: "bigint", nullable: false),
                    EntityType = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntityKey = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntityTag", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EntityTag_Tag_TagId",
                        column: x => x.TagId,
                        principalTable: "Tag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Finds the tags of one entity. The key size is (64 + 128) × 4 = 768 bytes in utf8mb4,
            // under InnoDB's 3072-byte index key limit.
            migrationBuilder.CreateIndex(
                name: "IX_EntityTag_EntityType_EntityKey",
                table: "EntityTag",
                columns: new[] { "EntityType", "EntityKey" });

            // The same tag cannot be attached twice to one entity. TagId leads, so this index also
            // serves the tag foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_EntityTag_TagId_EntityType_EntityKey",
                table: "EntityTag",
                columns: new[] { "TagId", "EntityType", "EntityKey" },
                unique: true);

            // There is no foreign key to a user here; CreatedBy is a free string.
            migrationBuilder.CreateTable(
                name: "AdminApiKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "varchar(200)", maxLength: 200, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Prefix = table.Column<string>(type: "varchar(32)", maxLength: 32, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Secret = table.Column<string>(type: "varchar(1000)", maxLength: 1000, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedBy = table.Column<string>(type: "varchar(256)", maxLength: 256, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: false),
                    ExpiresAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    LastUsedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    RevokedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminApiKey", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Keys are found by Prefix, and two keys with the same prefix are rejected.
            migrationBuilder.CreateIndex(
                name: "IX_AdminApiKey_Prefix",
                table: "AdminApiKey",
                column: "Prefix",
                unique: true);

            // DirectoryServerId is nullable. The indexes below let users be found by server and by
            // kind plus name.
            migrationBuilder.CreateTable(
                name: "AdminUser",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    DirectoryServerId = table.Column<long>(type: "bigint", nullable: true),
                    UserName = table.Column<string>(type: "varchar(256)", maxLength: 256, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DisplayName = table.Column<string>(type: "varchar(256)", maxLength: 256, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExternalId = table.Column<string>(type: "varchar(128)", maxLength: 128, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PasswordHash = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Disabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true),
                    LastSignInAt = table.Column<DateTimeOffset>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminUser", x => x.Id);
                    // SetNull keeps users when their directory server is deleted and leaves
                    // DirectoryServerId NULL. The group mappings below are instead deleted with
                    // their server.
                    table.ForeignKey(
                        name: "FK_AdminUser_DirectoryServer_DirectoryServerId",
                        column: x => x.DirectoryServerId,
                        principalTable: "DirectoryServer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateIndex(
                name: "IX_AdminUser_DirectoryServerId",
                table: "AdminUser",
                column: "DirectoryServerId");

            // Not unique, so the database accepts two users of one Kind with the same UserName.
            // The key size is 4 + 256 × 4 = 1028 bytes.
            migrationBuilder.CreateIndex(
                name: "IX_AdminUser_Kind_UserName",
                table: "AdminUser",
                columns: new[] { "Kind", "UserName" });

            migrationBuilder.CreateTable(
                name: "AdminGroupPermission",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AdminGroupId = table.Column<long>(type: "bigint", nullable: false),
                    Section = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows one access level per section per group.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupPermission_AdminGroupId_Section",
                table: "AdminGroupPermission",
                columns: new[] { "AdminGroupId", "Section" },
                unique: true);

            migrationBuilder.CreateTable(
                name: "AdminGroupMember",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AdminGroupId = table.Column<long>(type: "bigint", nullable: false),
                    PrincipalKind = table.Column<int>(type: "int", nullable: false),
                    PrincipalId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdminGroupMember", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AdminGroupMember_AdminGroup_AdminGroupId",
                        column: x => x.AdminGroupId,
                        principalTable: "AdminGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // A principal can be a member of a group only once. AdminGroupId leads, so this index
            // serves the group foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupMember_AdminGroupId_PrincipalKind_PrincipalId",
                table: "AdminGroupMember",
                columns: new[] { "AdminGroupId", "PrincipalKind", "PrincipalId" },
                unique: true);

            // Finds the groups a principal belongs to. The unique index above cannot do this
            // because it leads with AdminGroupId.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupMember_PrincipalKind_PrincipalId",
                table: "AdminGroupMember",
                columns: new[] { "PrincipalKind", "PrincipalId" });

            // A mapping with a NULL DirectoryServerId is tied to no server and is untouched when
            // servers are deleted.
            migrationBuilder.CreateTable(
                name: "AdminGroupDirectoryMapping",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AdminGroupId = table.Column<long>(type: "bigint", nullable: false),
                    DirectoryServerId = table.Column<long>(type: "bigint", nullable: true),
                    ExternalGroup = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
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
                    // Deleting a directory server deletes its group mappings.
                    table.ForeignKey(
                        name: "FK_AdminGroupDirectoryMapping_DirectoryServer_DirectoryServerId",
                        column: x => x.DirectoryServerId,
                        principalTable: "DirectoryServer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_AdminGroupId",
                table: "AdminGroupDirectoryMapping",
                column: "AdminGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_DirectoryServerId",
                table: "AdminGroupDirectoryMapping",
                column: "DirectoryServerId");

            // Not unique, so one external group may map to several admin groups. At 500 × 4 = 2000
            // bytes the key stays under the 3072-byte limit; past 768 characters this index could
            // not be built.
            migrationBuilder.CreateIndex(
                name: "IX_AdminGroupDirectoryMapping_ExternalGroup",
                table: "AdminGroupDirectoryMapping",
                column: "ExternalGroup");

            // Moves the old accounts, directories and group permissions into the new tables.
            foreach (var sql in IdentitySql.Up(SqlDialect.MySql))
            {
                // Runs after every new table and the group 1 seed exist, and before the old tables
                // are dropped, so the statements can read both sets. If one fails, the old tables
                // are still present.
                migrationBuilder.Sql(sql);
            }

            // Once these tables drop, old rows survive only as far as IdentitySql copied them.
            migrationBuilder.DropTable(
                name: "WebPanelInstanceDirectory");

            migrationBuilder.DropTable(
                name: "WebPanelDirectory");

            migrationBuilder.DropTable(
                name: "Login");

            migrationBuilder.DropTable(
                name: "LocalUserGroup");

            migrationBuilder.DropTable(
                name: "Domain");

            migrationBuilder.DropTable(
                name: "ActiveDirectoryGroup");
        }

        /// <summary>
        /// The old tables and their indexes must exist before IdentitySql.Down runs, and the new
        /// tables must still exist while it reads them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The old identity tables come back empty, and IdentitySql.Down refills them from the
            // new ones.
            migrationBuilder.CreateTable(
                name: "ActiveDirectoryGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    GroupName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Section = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AccessLevel = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ActiveDirectoryGroup", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateTable(
                name: "Domain",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Domain = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LdapServerIp = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LdapServerPort = table.Column<int>(type: "int", nullable: false),
                    BaseDn = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Domain", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // LocalUserGroup and ActiveDirectoryGroup use int keys, where the new tables use
            // bigint.
            migrationBuilder.CreateTable(
                name: "LocalUserGroup",
                columns: table => new
                {
                    GroupId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    GroupName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalUserGroup", x => x.GroupId);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // UserName and Password are limited to 100 characters, against 256 for
            // AdminUser.UserName and 500 for PasswordHash, so longer values will not fit.
            migrationBuilder.CreateTable(
                name: "Login",
                columns: table => new
                {
                    UserName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Password = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GroupId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // UserName is the primary key, so two admin users that share a name, which
                    // AdminUser allows, cannot both come back here.
                    table.PrimaryKey("PK_Login", x => x.UserName);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateTable(
                name: "WebPanelDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AudioNetworkConfigurationModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Domain = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Host = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseDn = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BindFormat = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserFilter = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NestedGroups = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EntraTenantId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraClientId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraAuthorityHost = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraSessionHours = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPanelDirectory", x => x.Id);
                    // Cut to MySQL's 64-character identifier limit, hence the "~".
                    table.ForeignKey(
                        name: "FK_WebPanelDirectory_AudioNetworkConfiguration_AudioNetworkConf~",
                        column: x => x.AudioNetworkConfigurationModelId,
                        principalTable: "AudioNetworkConfiguration",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            migrationBuilder.CreateTable(
                name: "WebPanelInstanceDirectory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    AtherInstanceModelId = table.Column<long>(type: "bigint", nullable: false),
                    Enabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Port = table.Column<int>(type: "int", nullable: false),
                    Transport = table.Column<int>(type: "int", nullable: false),
                    CaCertificatePem = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Domain = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Host = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaseDn = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BindFormat = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserFilter = table.Column<string>(type: "varchar(500)", maxLength: 500, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NestedGroups = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SessionHours = table.Column<int>(type: "int", nullable: false),
                    EntraEnabled = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EntraTenantId = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraClientId = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraAuthorityHost = table.Column<string>(type: "varchar(253)", maxLength: 253, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EntraSessionHours = table.Column<int>(type: "int", nullable: false)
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
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Allows at most one directory per audio network configuration, and, below, at most
            // one per instance. Both indexes exist before the refill, so rows breaking this are
            // rejected.
            migrationBuilder.CreateIndex(
                name: "IX_WebPanelDirectory_AudioNetworkConfigurationModelId",
                table: "WebPanelDirectory",
                column: "AudioNetworkConfigurationModelId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebPanelInstanceDirectory_AtherInstanceModelId",
                table: "WebPanelInstanceDirectory",
                column: "AtherInstanceModelId",
                unique: true);

            // Runs while both the old and the new tables exist.
            foreach (var sql in IdentitySql.Down(SqlDialect.MySql))
            {
                migrationBuilder.Sql(sql);
            }

            // Child tables drop before AdminGroup, DirectoryServer and Tag, whose rows they
            // reference.
            migrationBuilder.DropTable(
                name: "AdminGroupDirectoryMapping");

            migrationBuilder.DropTable(
                name: "AdminGroupMember");

            migrationBuilder.DropTable(
                name: "AdminGroupPermission");

            // AdminUser goes before DirectoryServer because of its foreign key there.
            migrationBuilder.DropTable(
                name: "AdminUser");

            migrationBuilder.DropTable(
                name: "AdminApiKey");

            migrationBuilder.DropTable(
                name: "EntityTag");

            migrationBuilder.DropTable(
                name: "TagRule");

            // Each permission table drops before its grant table.
            migrationBuilder.DropTable(
                name: "InstanceGrantPermission");

            migrationBuilder.DropTable(
                name: "InstanceGrant");

            migrationBuilder.DropTable(
                name: "PartitionGrantPermission");

            migrationBuilder.DropTable(
                name: "PartitionGrant");

            // Dropping AdminGroup also removes the seeded Administrators row; running Up again
            // inserts it anew.
            migrationBuilder.DropTable(
                name: "AdminGroup");

            migrationBuilder.DropTable(
                name: "DirectoryServer");

            // Tag goes last, after EntityTag and TagRule.
            migrationBuilder.DropTable(
                name: "Tag");
        }
    }
}
