/*
 * Gives this partial Entity Framework Core migration class a public parameterless constructor,
 * which does nothing beyond calling the base Migration constructor.
 */
using ValbeLia.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

namespace ValbeLia.Migrations {
	public partial class AddSchedulerEventCorePublicIp : Migration {

		public AddSchedulerEventCorePublicIp() : base() {}

	}

}
