using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261117120046_ConvertInstanceTypesToAtherCore")]
    public partial class ConvertInstanceTypesToAtherCore : Migration
    {
    }
}
