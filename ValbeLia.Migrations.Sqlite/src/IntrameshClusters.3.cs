namespace ValbeLia.Migrations {
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using ValbeLia.Data;

    [DbContext(typeof(AppDbContext))]
    [Migration("20261115165705_IntrameshClusters")]
    public partial class IntrameshClusters : Migration {
    }
}
