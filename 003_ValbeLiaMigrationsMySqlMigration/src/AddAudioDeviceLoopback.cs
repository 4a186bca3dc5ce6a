using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddAudioDeviceLoopback : Migration
    {
    }
}
