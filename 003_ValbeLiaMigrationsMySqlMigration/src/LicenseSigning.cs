using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class LicenseSigning : Migration
    {
    }
}
