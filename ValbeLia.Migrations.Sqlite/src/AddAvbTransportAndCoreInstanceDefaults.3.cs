using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126034937_AddAvbTransportAndCoreInstanceDefaults")]
    /// <inheritdoc />
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
    }
}
