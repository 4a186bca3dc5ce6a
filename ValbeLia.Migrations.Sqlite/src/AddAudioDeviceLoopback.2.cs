using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations {
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125203039_AddAudioDeviceLoopback")]
    public partial class AddAudioDeviceLoopback : Migration {
    }
}
