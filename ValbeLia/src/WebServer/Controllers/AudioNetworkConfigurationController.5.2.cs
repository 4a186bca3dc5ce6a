/*
 * Serves a GET endpoint that lists audio network configuration rows, keeping only those whose
 * partition id is among the partitions the current caller's access allows them to see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Net.Client;
using ValbeLia.Agents;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using static ValbeLia.DataExchange.ColouredFormatted;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AudioNetworkConfigurationModel>>> GetItems()
        {
            // Resolves the caller's visible partition ids first; the query below can only filter
            // once this set is known.
            var visible = await this.Access(_context).VisiblePartitionIdsAsync();
            // If no partitions are visible, the Contains filter matches nothing and the endpoint
            // returns an empty list.
            var itemList = await _context.AudioNetworkConfiguration.Where(c => visible.Contains(c.PartitionId)).ToListAsync();

            return itemList;
        }
    
    }
}
