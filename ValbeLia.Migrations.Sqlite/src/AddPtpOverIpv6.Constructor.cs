/*
 * Declares a public parameterless constructor for this Migration subclass that performs no setup.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations
{
    public partial class AddPtpOverIpv6 : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        public AddPtpOverIpv6()
        {

        }
    }
}
