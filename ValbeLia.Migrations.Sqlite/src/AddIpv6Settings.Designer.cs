using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261124054005_AddIpv6Settings")]
    public partial class AddIpv6Settings : Migration
    {
        public AddIpv6Settings()
        {
        }
    }
}
