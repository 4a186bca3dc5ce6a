using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125203049_AddAudioDeviceLoopback")]
    public partial class AddAudioDeviceLoopback : Migration
    {
    }
}
